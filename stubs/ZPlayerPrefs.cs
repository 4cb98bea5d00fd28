// Stand-in for ZPlayerPrefs, the encrypted PlayerPrefs wrapper: values are kept through PlayerPrefs,
// as nothing here needs the encryption.
using UnityEngine;

public static class ZPlayerPrefs
{
    public static int GetInt(string key) => PlayerPrefs.GetInt(key);

    public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);
}
