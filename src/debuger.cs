/// <summary>
/// The debug text that MorQ_Controller and Tower_Canon_Controller show in OnGUI.
/// </summary>
public static class debuger
{
    public static string MSG = "";
}
