/// <summary>
/// The suit and value (1 = ace to 13 = king) of one card, as the deck hands it out and a save
/// restores it.
/// </summary>
public class CardValues
{
    public int suit;
    public int value;
}
