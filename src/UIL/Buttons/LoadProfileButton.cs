/*
 * A padded button that carries the id of the character profile to load.
 */
using LoneWolf.Droid.UIL.Controls;

namespace LoneWolf.Droid.UIL.Buttons
{
    public class LoadProfileButton : ButtonWithPadding
    {
        public int CharacterId;

        public LoadProfileButton(int characterId) : base()
        {
            CharacterId = characterId;
        }
    }
}
