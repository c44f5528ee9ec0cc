/// <summary>
/// What a bot is doing; PMBotManager keeps one per bot.
/// </summary>
public enum BotState
{
    eMotion
}
