/*
 * An IWindows3 implementation with no state that always reports that no pen is available.
 */
using UnityEngine;


public class Windows3Empty : IWindows3
{
    public Windows3Empty()
    {
        
    }

    public bool isPenAvailable()
    {
        return false;
    }
}
