//! Names of the messages sent through Messenger.
public static class MessageTypes
{
    public const string GameStart       = "GameStart";          // none
    public const string GameEnd         = "GameEnd";            // none
    public const string InfoText        = "InfoText";           // (string text, bool localize)
    public const string PlayerRestart   = "PlayerRestart";      // AIController
    public const string PlayerKick      = "PlayerKick";         // AIController
    public const string GameTimeElapsed = "GameTimeElapsed";    // float seconds left, -1 = hide
}
