// Stand-in for NaughtyAttributes' enums EColor (line colours) and EButtonEnableMode (when a [Button] is enabled):
// only the members the game names.
namespace NaughtyAttributes
{
    public enum EColor
    {
        Red,
        Yellow
    }

    public enum EButtonEnableMode
    {
        Always
    }
}
