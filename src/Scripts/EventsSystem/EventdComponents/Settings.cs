/*
 * Serializable settings: a string array and an input layout that defaults to Touch.
 */
using System;

[Serializable]
public class Settings {

  public string[] strings;

  public string inputLayout = "Touch";
}
