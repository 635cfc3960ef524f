/*
 * Serializable container for one save: level, position, currencies, ki, powers, progression,
 * portal and input preferences.
 */
using System;

[Serializable]
public class SaveGame {

  public string LevelName;
  public float x;
  public float y;
  public float z;
  public bool returnToLastSavedPosition;
  public int savePointIndex;
  public int mon;
  public int koban;
  /// <summary>
  /// Both ki fields start at 100, so a new save starts with current ki equal to maximum ki.
  /// </summary>
  public float maxKi = 100.0f;
  public float currentKi = 100.0f;
  public float strikePower;
  public int skillsCount;
  public int majorPower;
  public int minorPower;
  public int level;
  public int xp;
  public string portal;
  public SkillType power;
  public bool tutorialDone;
  public string inputLayout;
  public bool buttonsHide;
}
