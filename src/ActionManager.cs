/// <summary>
/// Declares the game's stage and language enums, plus three delegate types taking nothing, a bool
/// or a string.
/// </summary>
public enum Stage {
	MainMenu,
	Started,
	StartingFromMenu,
	CreatingNext,
	MovingNext,
	FirstTapping,
	SecondTapping,
	RotatingStick,
	MovingHero,
	HeroDying,
	MovingBoth,
	MoveEnded,
	Ended
}

public enum GameLanguages {
	English,
	Russian
}

public delegate void VoidAction();
public delegate void BoolAction(bool value);
public delegate void OneParamAction(string message);
