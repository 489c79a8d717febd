using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Letter-by-letter entry of a new profile's name in the lobby, one label per letter slot (so the
/// slot count is the longest name). Keyboard players type and delete at the end of the name;
/// controller players move a cursor over the slots and cycle the letter under it from A to Z.
/// Names are upper-case letters only, as the keyboard input and the censor list expect.
/// </summary>
public class ProfileNameEditor : MonoBehaviour
{
    private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

    public TMP_Text[] letterLabels;
    public Color selectedLetterColour;
    public Color defaultLetterColour;

    private readonly List<char> nameLetters = new List<char>();
    private int currentLetterIndex;

    /// <summary>
    /// The editor is shown each time a new profile is started, and then starts empty.
    /// </summary>
    private void OnEnable()
    {
        nameLetters.Clear();
        currentLetterIndex = 0;
        RefreshLabels();
    }

    public string DetermineNewProfileName()
    {
        return new string(nameLetters.ToArray());
    }

    public bool IsValidProfileName()
    {
        return nameLetters.Count > 0;
    }

    /// <summary>
    /// Keyboard: adds the letter at the end while there is room.
    /// </summary>
    public void RegisterCharacter(char character)
    {
        if (nameLetters.Count < letterLabels.Length)
        {
            nameLetters.Add(character);
        }

        MoveCursorToEnd();
    }

    /// <summary>
    /// Keyboard: removes the last letter.
    /// </summary>
    public void OnBackspace()
    {
        if (nameLetters.Count > 0)
        {
            nameLetters.RemoveAt(nameLetters.Count - 1);
        }

        MoveCursorToEnd();
    }

    /// <summary>
    /// Controller: the next letter in the alphabet under the cursor (after Z comes A). On the empty
    /// slot after the name this adds an A.
    /// </summary>
    public void ToNextCharacter()
    {
        CycleCharacter(1);
    }

    /// <summary>
    /// Controller: the previous letter under the cursor (before A comes Z). On the empty slot after
    /// the name this adds a Z.
    /// </summary>
    public void ToPreviousCharacter()
    {
        CycleCharacter(-1);
    }

    /// <summary>
    /// Controller: moves the cursor one slot right, at most onto the empty slot after the name.
    /// </summary>
    public void ToNextInputLetter()
    {
        if (currentLetterIndex < nameLetters.Count && currentLetterIndex < letterLabels.Length - 1)
        {
            currentLetterIndex++;
        }

        RefreshLabels();
    }

    public void ToPreviousInputLetter()
    {
        if (currentLetterIndex > 0)
        {
            currentLetterIndex--;
        }

        RefreshLabels();
    }

    private void CycleCharacter(int step)
    {
        if (currentLetterIndex == nameLetters.Count)
        {
            nameLetters.Add(step > 0 ? Alphabet[0] : Alphabet[Alphabet.Length - 1]);
        }
        else
        {
            int alphabetIndex = Alphabet.IndexOf(nameLetters[currentLetterIndex]);
            nameLetters[currentLetterIndex] = Alphabet[(alphabetIndex + step + Alphabet.Length) % Alphabet.Length];
        }

        RefreshLabels();
    }

    private void MoveCursorToEnd()
    {
        // With every slot filled the cursor stays on the last letter.
        currentLetterIndex = nameLetters.Count < letterLabels.Length ? nameLetters.Count : letterLabels.Length - 1;
        RefreshLabels();
    }

    /// <summary>
    /// Empty slots show an underscore; the slot under the cursor is highlighted.
    /// </summary>
    private void RefreshLabels()
    {
        for (int i = 0; i < letterLabels.Length; i++)
        {
            letterLabels[i].text = i < nameLetters.Count ? nameLetters[i].ToString() : "_";
            letterLabels[i].color = i == currentLetterIndex ? selectedLetterColour : defaultLetterColour;
        }
    }
}
