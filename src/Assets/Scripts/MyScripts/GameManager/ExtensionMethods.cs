using UnityEngine;

//Just a helper class that lets us assign float values to the card properties with a clear intent.
public static class ExtensionMethods
{
    //Converts a number from one range into another.
    public static float Remap(this float value, float from1, float to1, float from2, float to2)
        => (value - from1) / (to1 - from1) * (to2 - from2) + from2;
}
