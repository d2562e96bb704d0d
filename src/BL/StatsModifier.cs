/*
 * Stores a named stat modifier as a SQLite row linked to a Character through CharId, serializable
 * with Newtonsoft.Json, and formats it for the fight page.
 */
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace LoneWolf.Droid.BL
{
    public class StatsModifier
    {
        /// <summary>
        /// JSON leaves out Id, so objects read from JSON keep Id 0.
        /// </summary>
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int Id { get; set; }

        [ForeignKey(typeof(Character))]
        public int CharId { get; set; }

        public string Name { get; set; }

        public string StatsType { get; set; }

        public int ModifierValue { get; set; }

        public StatsModifier(string name, string statsType, int modifierValue) : this()
        {
            Name = name;
            StatsType = statsType;
            ModifierValue = modifierValue;
        }

        public StatsModifier()
        {
        }

        public override string ToString()
        {
            return string.Format("Id: {0}, CharId: {1}, Name: {2}, StatsType: {3}, ModifierValue: {4}", Id, CharId, Name, StatsType, ModifierValue);
        }

        public string GetValueForFightPage()
        {
            // A negative value already prints its own minus, so only non-negative values get "+".
            // For example, 3 with "Sword" gives "+3 Sword", -2 gives "-2 Sword", and 0 gives just
            // "Sword".
            if(ModifierValue != 0)
            {
                var sign = ModifierValue < 0 ? "" : "+";
                return $"{sign}{ModifierValue} {Name}";
            }
            return Name;
        }
    }
}
