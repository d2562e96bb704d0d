namespace LoneWolf.Droid.BL
{
    /// <summary>
    /// Named ranks that sections and fights compare the character's KaiMasteryLevel against. The
    /// ordinals count the ranks of KaiMasteryLevels from the first; Mastery is the rank the
    /// sections call "Kai Master Superior", and Robe the fifth rank.
    /// </summary>
    public static class KaiMasteryLevel
    {
        public const KaiMasteryLevels Mastery = KaiMasteryLevels.KaiGrandMasterSuperior;
        public const KaiMasteryLevels Fourth = KaiMasteryLevels.KaiGrandDefender;
        public const KaiMasteryLevels Robe = KaiMasteryLevels.KaiGrandGuardian;
        public const KaiMasteryLevels Sixth = KaiMasteryLevels.SunKnight;
        public const KaiMasteryLevels Seventh = KaiMasteryLevels.SunLord;
        public const KaiMasteryLevels Eigth = KaiMasteryLevels.SunThane;
    }
}
