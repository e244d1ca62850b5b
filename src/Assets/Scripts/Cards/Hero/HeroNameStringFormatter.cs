using System.Text;
using UnityEngine;

public class HeroNameStringFormatter
{
    /// <summary>
    /// Inserts a space before every uppercase letter except the first. For example, "FireMage"
    /// becomes "Fire Mage".
    /// </summary>
    public static string FormatCapitalizedString(string input)
    {
        // Null and empty input are returned unchanged.
        if (string.IsNullOrEmpty(input))
        {
            return input;
        }

        var formattedString = new StringBuilder();
        formattedString.Append(input[0]); // Add the first character as is

        for (int i = 1; i < input.Length; i++)
        {
            // Check if the current character is uppercase
            if (char.IsUpper(input[i]))
            {
                formattedString.Append(' '); // Insert a space before the uppercase letter
            }
            formattedString.Append(input[i]);
        }

        return formattedString.ToString();
    }
}
