using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LoneWolf.Helpers;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace LoneWolf.Droid.BL
{
    /// <summary>
    /// One combat of the current character against one enemy, fought a round at a time on the
    /// combat results table. The fight page adds it to the character's Fights when it ends.
    /// </summary>
    public class Fight : INotifyPropertyChanged
    {
        private static readonly CombatResultsTable ResultsTable = new CombatResultsTable();

        /// <summary>
        /// The character fighting, taken from App.CurrentCharacter when the fight is created. A
        /// fight read back from the database has none.
        /// </summary>
        private readonly Character _character;

        private int _enemyCs;
        private int _enemyEnd;
        private int _enduranceImmunityInitial;

        public event PropertyChangedEventHandler PropertyChanged;

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [ForeignKey(typeof(Character))]
        public int CharId { get; set; }

        public string Name { get; set; }

        public int EnemyCS
        {
            get => _enemyCs;
            set
            {
                _enemyCs = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CombatRatio));
            }
        }

        public int EnemyEND
        {
            get => _enemyEnd;
            set
            {
                _enemyEnd = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Rounds fought so far; ExecuteOneRound counts each one.
        /// </summary>
        public int Rounds { get; set; }

        public bool Evaded { get; set; }

        /// <summary>
        /// While true the character loses nothing in a round, not even to a kill mark.
        /// </summary>
        public bool Immunity { get; set; }

        /// <summary>
        /// Multiplies the character's losses from the table, rounded down; 0 means no losses.
        /// </summary>
        public double CharacterDamageMultiplier { get; set; } = 1;

        /// <summary>
        /// Multiplies the enemy's losses from the table, rounded down; 0 means the enemy is immune
        /// that round.
        /// </summary>
        public double EnemyDamageMultiplier { get; set; } = 1;

        /// <summary>
        /// Total ENDURANCE the character can be spared in this fight. Setting it also refills
        /// EnduranceImmunity, which is declared after it so that a fight read back from the
        /// database keeps its stored remainder.
        /// </summary>
        public int EnduranceImmunityInitial
        {
            get => _enduranceImmunityInitial;
            set
            {
                _enduranceImmunityInitial = value;
                EnduranceImmunity = value;
            }
        }

        /// <summary>
        /// What is left of EnduranceImmunityInitial; each round's numeric losses of the character
        /// use it up first.
        /// </summary>
        public int EnduranceImmunity { get; set; }

        /// <summary>
        /// ENDURANCE the character has lost in the rounds of this fight, kill marks included.
        /// </summary>
        public int ChaEndLoss { get; set; }

        /// <summary>
        /// ENDURANCE the enemy has lost in the rounds of this fight, kill marks included.
        /// </summary>
        public int EnemyEndLoss { get; set; }

        /// <summary>
        /// The character's current COMBAT SKILL minus the enemy's.
        /// </summary>
        [JsonIgnore]
        public int CombatRatio => _character.CombatSkillCurrent - EnemyCS;

        /// <summary>
        /// SQLite-net needs a parameterless constructor to build rows when reading.
        /// </summary>
        public Fight()
        {
        }

        public Fight(string name, int enemyCs, int enemyEnd)
        {
            _character = App.CurrentCharacter;
            Name = name;
            EnemyCS = enemyCs;
            EnemyEND = enemyEnd;
        }

        /// <summary>
        /// Picks a random number, reads the table at the current combat ratio and takes the losses
        /// from both sides. Returns the character's loss, the random number and the enemy's loss,
        /// in that order; a loss is "K" when that side was killed.
        /// </summary>
        public async Task<string[]> ExecuteOneRound()
        {
            var randomNumber = await RandomNumberHelper.GetRandomNumber();
            // The table gives the enemy's loss first and the character's second.
            var tableResult = ResultsTable.GetValuesFromCrAndRn(CombatRatio, randomNumber);

            var enemyLoss = EnemyLoss(tableResult[0]);
            var characterLoss = CharacterLoss(tableResult[1]);

            // A kill takes all the ENDURANCE that side has left.
            var enemyTaken = enemyLoss ?? EnemyEND;
            EnemyEND -= enemyTaken;
            EnemyEndLoss += enemyTaken;

            var characterTaken = characterLoss ?? _character.EnduranceCurrent;
            _character.EnduranceCurrent -= characterTaken;
            ChaEndLoss += characterTaken;

            Rounds++;

            return new[] { characterLoss?.ToString() ?? "K", randomNumber.ToString(), enemyLoss?.ToString() ?? "K" };
        }

        /// <summary>
        /// The enemy's loss after its multiplier, or null for a kill.
        /// </summary>
        private int? EnemyLoss(string tableLoss)
        {
            if (tableLoss == "K")
            {
                return EnemyDamageMultiplier == 0 ? 0 : (int?)null;
            }

            return (int)(int.Parse(tableLoss) * EnemyDamageMultiplier);
        }

        /// <summary>
        /// The character's loss after immunity, multiplier and the remaining damage reduction, or
        /// null for a kill.
        /// </summary>
        private int? CharacterLoss(string tableLoss)
        {
            if (Immunity || CharacterDamageMultiplier == 0)
            {
                return 0;
            }

            if (tableLoss == "K")
            {
                return null;
            }

            var loss = (int)(int.Parse(tableLoss) * CharacterDamageMultiplier);
            var absorbed = Math.Min(loss, EnduranceImmunity);
            EnduranceImmunity -= absorbed;

            return loss - absorbed;
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
