// Stand-in for the Android status bar plug-in: the state is kept and logged.
using UnityEngine;

public static class AndroidStatusBar
{
    public enum States
    {
        Visible,
        TranslucentOverContent
    }

    static States state = States.Visible;

    public static States statusBarState
    {
        get
        {
            return state;
        }
        set
        {
            state = value;
            Debug.Log("StatusBar: " + value);
        }
    }
}
