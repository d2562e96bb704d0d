/*
 * Fights rounds with the random number table turned on, so each round waits for a number picked on
 * a table page, and its results are fixed by the numbers tapped. Round starts one round, taps the
 * number and pumps the UI loop until the round's task ends. Its result reads hero loss, number,
 * enemy loss. Other tests go through the fight page or read the combat results table directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using LoneWolf.Droid;
using LoneWolf.Droid.BL;
using LoneWolf.Droid.UIL.Pages;
using Stubs;
using Xamarin.Forms;
using Xunit;

namespace LoneWolf.Tests
{
    /// <summary>
    /// Fights fought on numbers the player picks from the app's random number table page (the
    /// "use random number table" setting), so every round is known in advance.
    /// </summary>
    public class FightTests : TestHost
    {
        private readonly Character _hero = new Character("Hero") { CombatSkillBase = 30, EnduranceBase = 30, EnduranceCurrent = 30, CurrentBook = 1 };

        public FightTests()
        {
            Host.Show(new ContentPage { Title = "Section" });
            // Makes each round open the table page that Round taps.
            App.UseRandomNumberTable = true;
            App.CurrentCharacter = _hero;
        }

        /// <summary>
        /// Fights one round, picking <paramref name="randomNumber"/> on the table page it opens.
        /// </summary>
        private static string[] Round(Fight fight, int randomNumber)
        {
            // Entering the host first starts the round on the app's UI loop, as the fight page's
            // button does, so the round finishes there.
            Host.RunUntilIdle();
            var round = fight.ExecuteOneRound();
            Host.RunUntilIdle();
            Host.Tap(randomNumber.ToString());
            // The helper takes the number off the UI loop, so the round may end a moment later.
            Assert.True(SpinWait.SpinUntil(() => { Host.RunUntilIdle(); return round.IsCompleted; }, TimeSpan.FromSeconds(5)));
            return round.Result;
        }

        [Fact]
        public void FightOnTableNumbersRunsToTheEnemysDeath()
        {
            // Mindblast's +4 makes the ratio 30 - 22 = 8 (column 7..8); without it, 4.
            _hero.CombatSkillBase = 26;
            _hero.TryAddStatsModifier(new StatsModifier("Mindblast", "CS", 4), false);
            var fight = new Fight("Section number: 1", 22, 25);

            // Ratio 8 with number 5 costs the hero 2 and the enemy 11, leaving 14. Number 0 then
            // kills, so the totals are 25 and 2.
            Assert.Equal(new[] { "2", "5", "11" }, Round(fight, 5));
            Assert.Equal(new[] { "0", "0", "K" }, Round(fight, 0));

            Assert.Equal(0, fight.EnemyEND);
            Assert.Equal(28, _hero.EnduranceCurrent);
            Assert.Equal(2, fight.Rounds);
            Assert.Equal(25, fight.EnemyEndLoss);
            Assert.Equal(2, fight.ChaEndLoss);
        }

        [Fact]
        public void KillMarkTakesAllTheHerosEndurance()
        {
            var fight = new Fight("Section number: 1", 50, 30);

            // Ratio 30 − 50 = −20 with number 1 gives the hero K, which takes all 30 points.
            Assert.Equal(new[] { "K", "1", "0" }, Round(fight, 1));

            Assert.Equal(0, _hero.EnduranceCurrent);
            Assert.Equal(30, fight.ChaEndLoss);
        }

        [Fact]
        public void ImmunitySparesTheHeroEvenAKill()
        {
            var fight = new Fight("Section number: 1", 50, 30) { Immunity = true };

            // This is the same round as the kill above, with the K turned into a loss of 0.
            Assert.Equal(new[] { "0", "1", "0" }, Round(fight, 1));

            Assert.Equal(30, _hero.EnduranceCurrent);
        }

        [Fact]
        public void EnemyWithNoDamageSurvivesAKillMark()
        {
            var fight = new Fight("Section number: 1", 15, 30) { EnemyDamageMultiplier = 0 };

            // With a multiplier of 0, the enemy's loss comes to 0, and its 30 points stay.
            Assert.Equal(new[] { "0", "0", "0" }, Round(fight, 0));

            Assert.Equal(30, fight.EnemyEND);
        }

        [Fact]
        public void MultipliersScaleEachSidesLossRoundedDown()
        {
            // Ratio 0, number 5: the table gives the enemy 7 and the hero 2.
            var fight = new Fight("Section number: 1", 30, 30) { EnemyDamageMultiplier = 0.5, CharacterDamageMultiplier = 2 };

            // 7 × 0.5 = 3.5 rounds down to 3 for the enemy, and 2 × 2 = 4 for the hero.
            Assert.Equal(new[] { "4", "5", "3" }, Round(fight, 5));

            Assert.Equal(27, fight.EnemyEND);
            Assert.Equal(26, _hero.EnduranceCurrent);
        }

        [Fact]
        public void DamageReductionAbsorbsTheHerosLossesUntilUsedUp()
        {
            // Ratio 0: number 6 costs the hero 2, number 1 costs 5.
            var fight = new Fight("Section number: 1", 30, 30) { EnduranceImmunityInitial = 5 };

            Assert.Equal("0", Round(fight, 6)[0]);
            Assert.Equal(3, fight.EnduranceImmunity);
            // The first 2 points were absorbed, leaving 3. These 5 use up those 3, and 2 reach the
            // hero: 30 − 2 = 28.
            Assert.Equal("2", Round(fight, 1)[0]);

            Assert.Equal(0, fight.EnduranceImmunity);
            Assert.Equal(28, _hero.EnduranceCurrent);
        }

        [Fact]
        public void DelayedCombatSkillChangeLastsItsRounds()
        {
            var fightPage = new FightPage("Guard", 20, 50, false, false, -4, 1, 1, new TaskCompletionSource<bool>(), 1, new Dictionary<FightType, HashSet<int>>());
            Host.Page.Navigation.PushModalAsync(fightPage);
            Host.RunUntilIdle();

            Host.Tap("Execute round");
            Host.Tap("5");
            // RunUntil waits for the round's alert, which comes only after the tapped number is
            // taken.
            RunUntil(() => Host.Alerts.Count == 1);
            Host.Answer("OK");
            // The −4 change applies for the first round: 30 − 4 = 26 after it. The second round's
            // alert restores 30.
            Assert.Equal(26, _hero.CombatSkillCurrent);
            Host.Tap("Execute round");
            Host.Tap("5");
            RunUntil(() => Host.Alerts.Count == 2);
            Host.Answer("OK");

            Assert.Equal(new[] { "Combat skill modifier applied", "Combat skill restored to default value" }, Host.Alerts.Select(alert => alert.Message));
            Assert.Equal(30, _hero.CombatSkillCurrent);
        }

        [Fact]
        public void MalavanRaisesTheMindblastBonusAndIsUsedUp()
        {
            _hero.Disciplines.Add(Disciplines.KaiSurge);
            _hero.AddItem(Item.CreatePotionOfMalavan());
            Host.Page.Navigation.PushModalAsync(new FightPage("Guard", 20, 50, false, false, 0, 0, false, 0, new TaskCompletionSource<bool>(), 1, new Dictionary<FightType, HashSet<int>>()));
            Host.RunUntilIdle();

            Host.Tap("Use Items");
            Host.Answer("Potion of Malavan +2 CS Psychic");

            Assert.False(_hero.HasItem("Potion of Malavan"));
            // The potion is used up and the Mindblast modifier stands at 6, so combat skill shows
            // 30 + 6 = 36.
            Assert.Equal(new[] { ("Mindblast", 6) }, _hero.StatsModifiers.Select(modifier => (modifier.Name, modifier.ModifierValue)));
            Assert.Contains("CS  [1] 36", Host.Render());
        }

        [Theory]
        [InlineData(-11, 2, "0", "K")]
        [InlineData(-10, 2, "0", "8")]
        [InlineData(-1, 5, "6", "3")]
        [InlineData(0, 5, "7", "2")]
        [InlineData(1, 5, "8", "2")]
        [InlineData(10, 1, "8", "3")]
        [InlineData(11, 1, "9", "3")]
        public void CombatRatioEdgesFallInTheirColumns(int combatRatio, int randomNumber, string enemyLoss, string heroLoss)
        {
            // Ratios just inside and outside ±10 and either side of 0 check which column each
            // falls in. For example, −11 with number 2 gives the hero K, and −10 gives 8.
            Assert.Equal(new[] { enemyLoss, heroLoss }, new CombatResultsTable().GetValuesFromCrAndRn(combatRatio, randomNumber));
        }
    }
}
