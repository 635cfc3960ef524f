/*
 * Test component whose public methods log their string or float argument, or a fixed "Log" text;
 * none of them reads the enum argument.
 */
using UnityEngine;

public class EnumTest : MonoBehaviour
{

    public enum TESTE_ENUM
    {
        oi,
        tchau,
    }


    public void StartEnum2(TESTE_ENUM test, string piiiiiika)
    {
        Debug.Log(piiiiiika);
    }

    public void StartEnum(TESTE_ENUM test, float piiiiiika)
    {
        Debug.Log(piiiiiika);
    }

    public void StartEnum3(TESTE_ENUM test, float piiiiiika2)
    {
        Debug.Log(piiiiiika2);
    }

    public void Updarer()
    {
        Debug.Log("Log");
    }

    public void Updarerer()
    {
        Debug.Log("Log");
    }
}
