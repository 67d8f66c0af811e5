//Reference to readme file at start of game
using UnityEngine;
using System;

/// <summary>
/// Holds data only; no code here reads it.
/// </summary>
public class Readme : ScriptableObject
{
    public Texture2D icon;
    public string title;
    public Section[] sections;
    public bool loadedLayout;

    [Serializable]
    public class Section
    {
        public string heading, text, linkText, url;
    }
}
