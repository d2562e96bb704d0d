/*
 * A padded button that carries a riddle, its numeric answer, an optional hint, and an optional
 * time limit.
 */
using LoneWolf.Droid.UIL.Controls;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class RiddleButton : ButtonWithPadding
    {
        public string RiddleText { get; set; }
        public bool IsTimed { get; set; }
        public int TimeLimit { get; set; }
        public int CorrectAnswer { get; set; }
        public string Hint { get; set; }
        /// <summary>
        /// Untimed form: IsTimed is set to false and TimeLimit to 0, and Hint stays null unless it
        /// is assigned.
        /// </summary>
        public RiddleButton(string riddleText, int correctAnswer) : base()
        {
            RiddleText = riddleText;
            IsTimed = false;
            TimeLimit = 0;
            CorrectAnswer = correctAnswer;
        }

        /// <summary>
        /// Timed form; the flag and the limit are stored as given, so a caller could pass isTimed
        /// false with a limit above zero.
        /// </summary>
        public RiddleButton(string riddleText, bool isTimed, int timeLimit, int correctAnswer) : base()
        {
            RiddleText = riddleText;
            IsTimed = isTimed;
            TimeLimit = timeLimit;
            CorrectAnswer = correctAnswer;
        }
    }
}
