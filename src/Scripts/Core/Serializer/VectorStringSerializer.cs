/*
 * Converts a Vector3 to and from comma-separated text with the invariant culture, so '.' is always
 * the decimal point and commas only separate components.
 */
using System.Globalization;
using UnityEngine;

public class VectorStringSerializer
{
    public static string SerializeVector3(Vector3 vector)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", vector.x, vector.y, vector.z);
    }

    public static Vector3 DeserializeVector3(string vectorString)
    {
        var values = vectorString.Split(',');
        // Text that does not split into exactly three parts gives Vector3.zero. A part that is not
        // a number makes float.Parse throw.
        if (values.Length == 3)
        {
            return new Vector3(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
        }

        return Vector3.zero;
    }
}
