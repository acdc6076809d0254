/// <summary>
/// An item the story can give, take and check, as listed in Resources/Story/items.
/// </summary>
public class Story_Item
{
    public string identifier;
    public string note;
    public bool isStartItem;
}
