/// <summary>
/// Marks a component that sends "OnInit" to its object later; the object's scripts wait for it
/// (UtilValnerel.waitsForInit).
/// </summary>
public interface IInitComponent
{
}
