/// <summary>
/// Contract for a card that can zoom in and out and reports whether it can be tapped.
/// </summary>
interface ICard
{
	void ZoomIn();
	void ZoomOut();
	bool canTap { get; }
}
