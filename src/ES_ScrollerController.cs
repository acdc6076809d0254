/// <summary>
/// The content manager of the ES feed setup; it builds the feed as GUI_ContentManager does.
/// </summary>
public class ES_ScrollerController : GUI_ContentManager {
}
