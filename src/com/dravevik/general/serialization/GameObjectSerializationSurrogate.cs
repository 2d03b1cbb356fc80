namespace com.dravevik.general.serialization
{
	/// <summary>
	/// A scene GameObject cannot live in a save file: it is written and read back as any Object
	/// is, by its name only, and loading gives back a missing (null) object.
	/// </summary>
	sealed class GameObjectSerializationSurrogate : ObjectSerializationSurrogate
	{
	}
}
