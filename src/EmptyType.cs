/// <summary>
/// Internal class whose only member is an empty public constructor.
/// </summary>
internal class EmptyType
{
	public EmptyType()
	{
	}
}
