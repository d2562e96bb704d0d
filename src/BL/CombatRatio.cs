/*
 * Maps a combat ratio and a random number to a pair of result strings. CombatRatioRange tests an
 * integer against nullable bounds. CombatResultsTable holds thirteen ranges whose list order
 * matches the columns of a ten-row string grid. The lookup picks the column from the first range
 * that matches and the row from the random number.
 */
using System;
using System.Collections.Generic;

namespace LoneWolf.Droid.BL
{
    public class CombatRatioRange
    {
        public int? Start { get; set; }
        public int? End { get; set; }

        public CombatRatioRange(int? start, int? end)
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// A null bound leaves that side open. When both bounds are null, every lifted comparison
        /// is false, so nothing matches.
        /// </summary>
        public bool IsInRange(int combatRatio)
        {
            if (Start == null && combatRatio <= End)
                return true;
            if (End == null && combatRatio >= Start)
                return true;
            if (combatRatio >= Start && combatRatio <= End)
                return true;

            return false;
        }
    }

    public class CombatResultsTable
    {
        // negative CR and RN
        public string[,] results;
        public List<CombatRatioRange> ratios;

        public CombatResultsTable()
        {
            // Rows are indexed by random number 0 to 9 and columns by position in ratios. Each
            // cell holds two parts separated by ';', each either a number or K.
            results = new string[,] {                                               // negative is losing end of combat ratio
                { "6;0", "7;0", "8;0", "9;0", "10;0", "11;0", "12;0", "14;0", "16;0", "18;0", "K;0", "K;0", "K;0" },               // RN = 0
                { "0;K", "0;K", "0;8", "0;6", "1;6", "2;5", "3;5", "4;5", "5;4", "6;4", "7;4", "8;3", "9;3" },                     // RN = 1
                { "0;K", "0;8", "0;7", "1;6", "2;5", "3;5", "4;4", "5;4", "6;3", "7;3", "8;3", "9;3", "10;2" },                    // RN = 2
                { "0;8", "0;7", "1;6", "2;5", "3;5", "4;4", "5;4", "6;3", "7;3", "8;3", "9;2", "10;2", "11;2" },                   // RN = 3
                { "0;8", "1;7", "2;6", "3;5", "4;4", "5;4", "6;3", "7;3", "8;2", "9;2", "10;2", "11;2", "12;2" },                  // RN = 4
                { "1;7", "2;6", "3;5", "4;4", "5;4", "6;3", "7;2", "8;2", "9;2", "10;2", "11;2", "12;2", "14;1" },                 // RN = 5
                { "2;6", "3;6", "4;5", "5;4", "6;3", "7;2", "8;2", "9;2", "10;2", "11;1", "12;1", "14;1", "16;1" },                // RN = 6
                { "3;5", "4;5", "5;4", "6;3", "7;2", "8;2", "9;1", "10;1", "11;1", "12;0", "14;0", "16;0", "18;0" },               // RN = 7
                { "4;4", "5;4", "6;3", "7;2", "8;2", "9;1", "10;0", "11;0", "12;0", "14;0", "16;0", "18;0", "K;0" },               // RN = 8
                { "5;3", "6;3", "7;2", "8;0", "9;0", "10;0", "11;0", "12;0", "14;0", "16;0", "18;0", "K;0", "K;0" }};              // RN = 9

            // The ranges run in ascending order with no gaps or overlaps, so every integer ratio
            // falls in exactly one of the thirteen.
            ratios = new List<CombatRatioRange>() {
                new CombatRatioRange(null, -11),
                new CombatRatioRange(-10 , -9),
                new CombatRatioRange(-8 , -7),
                new CombatRatioRange(-6 , -5),
                new CombatRatioRange(-4, -3),
                new CombatRatioRange(-2 , -1),
                new CombatRatioRange(0 , 0),
                new CombatRatioRange(1 , 2),
                new CombatRatioRange(3 , 4),
                new CombatRatioRange(5 , 6),
                new CombatRatioRange(7 , 8),
                new CombatRatioRange(9 , 10),
                new CombatRatioRange(11 , null)
            };
        }

        public string[] GetValuesFromCrAndRn(int combatRatio, int randomNumber)
        {
            // Find returns the first matching range, and since the ranges cover all integers it is
            // not null here. Example: ratio -3 matches (-4, -3) at index 4.
            int crPosition = ratios.IndexOf(ratios.Find(cr => cr.IsInRange(combatRatio)));              // table position
            // With random number 2 that cell is "2;5", returned as ["2", "5"]. A random number
            // outside 0 to 9 throws IndexOutOfRangeException.
            return results[randomNumber, crPosition].Split(';');
        }
    }
}
