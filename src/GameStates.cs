/// <summary>
/// The screen the game is on: the main menu, a round in progress, or the end of a round.
/// </summary>
public enum GameStates { MainMenu, InGame, EndGame }
