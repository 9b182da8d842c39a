/// <summary>
/// The frog lottery (BingoAndScratch.OpenWonderFrog): a scratch card of its own, with the prize table and odds its
/// object sets; drawing, scratching off and paying out are the scratch card's.
/// </summary>
public class WonderFrog_Generate : Scratch_Generate
{
}
