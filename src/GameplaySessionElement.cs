/// <summary>
/// One entry of a GameplaySession: when it happened, what it was, and for mouse entries the
/// world input position and Valnerel's position.
/// </summary>
public struct GameplaySessionElement
{
    public float when;
    public GameplaySessionElementType what;
    public float mouseX;
    public float mouseY;
    public float valnerelX;
    public float valnerelY;
}
