/*
 * Reversible text encoding: the UTF-8 bytes are Base64-encoded behind eight random lowercase
 * letters, so the same input gives different outputs each call; no key is involved. Decrypt drops
 * the first eight characters and decodes the rest.
 */
using System;
using System.Text;
using UnityEngine;

public static class EncryptionService 
{
    const int EXTRA_TOKEN_COUNT = 8;

    /// <summary>
    /// One shared generator for all prefix characters.
    /// </summary>
    static System.Random random = new System.Random();

    public static string Base64Encrypt(string plainText)
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(GenerateExtraToken());
        // The First 8 chars are the extra ones
        byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
        stringBuilder.Append(Convert.ToBase64String(plainTextBytes));
        return stringBuilder.ToString();
    }

    public static string Base64Decrypt(string encryptedText)
    {
        byte[] encryptedTextBytes = Convert.FromBase64String(RemoveExtraToken(encryptedText));
        return Encoding.UTF8.GetString(encryptedTextBytes);
    }

    private static string GenerateExtraToken()
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < EXTRA_TOKEN_COUNT; i++)
        {
            stringBuilder.Append(RandomChar());
        }

        return stringBuilder.ToString();
    }

    private static string RemoveExtraToken(string fromText)
    {
        // String.Remove throws ArgumentOutOfRangeException for input shorter than eight
        // characters.
        return fromText.Remove(0, EXTRA_TOKEN_COUNT);
    }

    private static char RandomChar()
    {
        // Offsets 0 to 25 from 'a' give the letters a to z.
        return (char) ('a' + random.Next(0, 26));
    }

}
