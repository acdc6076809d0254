/// <summary>
/// A chat message in the feed.
/// </summary>
public class ES_Message : GUI_TextComponent {
    public enum Style { standard }
}
