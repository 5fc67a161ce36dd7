/// <summary>
/// NONE marks an empty queue or no following clip; NONE and VOID never pass the interrupt test in
/// canExecuteAnimation.
/// </summary>
public enum AnimType
{
	// system type
	NONE,
	VOID,

	// default phonemes
	PHONEME_A,
	PHONEME_A2,
	PHONEME_O,
	PHONEME_I,
	
	// default
	ARRIVAL,
	IDLE,
	GETSLEEPY,
	IDLESLEEPY,
	OUTSLEEPY,
	FALL,

	// touch
	HIDEHEAD,
	HITHEAD,
	HITBELLY,
	HITSCREEN,
	JUMP,
	LIFTLEFTFOOT,
	SHAKEWINGRIGHT,
	
	// shake
	SHAKEWINGS,
	
	// micro
	SHOUTBELLY,
	SINGBELLY,
	
	// blow
	SPECIAL	
}

public enum enumInApp
{
	objets,
	special
}
