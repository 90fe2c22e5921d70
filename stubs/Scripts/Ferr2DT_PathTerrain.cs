// Stand-in for Ferr2D's Ferr2DT_PathTerrain component (a terrain drawn along a path), which Unity would
// compile with the game's scripts. The game only finds it by type; it holds no state the game reads.
using UnityEngine;

public class Ferr2DT_PathTerrain : MonoBehaviour
{
}
