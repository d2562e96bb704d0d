namespace LoneWolf.Droid.BL
{
    /// <summary>
    /// Named ranks that sections and fights compare the character's KaiMasteryLevel against. The
    /// ordinals count the ranks of KaiMasteryLevels from the first.
    /// </summary>
    public static class KaiMasteryLevel
    {
        public const KaiMasteryLevels Second = KaiMasteryLevels.KaiGrandMasterSuperior;
        public const KaiMasteryLevels Fourth = KaiMasteryLevels.KaiGrandDefender;
        public const KaiMasteryLevels Fifth = KaiMasteryLevels.KaiGrandGuardian;
        public const KaiMasteryLevels Sixth = KaiMasteryLevels.SunKnight;
        public const KaiMasteryLevels Seventh = KaiMasteryLevels.SunLord;
        public const KaiMasteryLevels Eigth = KaiMasteryLevels.SunThane;
    }
}
