/*
 * Abstract skill contract: get and set the name, report power usage text, and execute on a
 * GameObject, returning a GameObject.
 */
using UnityEngine;

public abstract class Skill {

  public abstract void setSkillName(string value);
  public abstract string getSkillName();
  public abstract string getPowerUsage();
  public abstract GameObject execute(GameObject refer);
}
