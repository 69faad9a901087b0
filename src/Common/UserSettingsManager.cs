/*
 * Holds the four sound volumes, stores them in PlayerPrefs and hands them to the sound manager at
 * startup. Awake runs Init, which copies the inspector values as defaults, overwrites the volumes
 * with any saved values, and then publishes the instance. Only after Init does Awake send the
 * volumes on. The Normalized properties map each volume to a 0–1 range. The static
 * SaveValue/LoadValue overloads store scalars and lists under string keys, with a list spread over
 * one key per index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Common
{
    public class UserSettingsManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned at the end of Init, so it stays null until an instance has run Init; a later
        /// Init replaces it.
        /// </summary>
        public static UserSettingsManager Instance;
        [Range(0f, 1f)]
        public float BGMVolume = 0.8f;
        [Range(0f, 1f)]
        public float VoiceVolume = 1f;
        [Range(0f, 1f)]
        public float SEVolume = 1f;
        [Range(0f, 1f)]
        public float SystemSEVolume = 1f;

        /// <summary>
        /// Inspector values captured in Init before loading; SetDefaultValueSound uses them to undo
        /// saved changes.
        /// </summary>
        float defaultBGMVolume = 0;
        float defaultVoiceVolume = 0;
        float defaultSEVolume = 0;
        float defaultSystemSEVolume = 0;


        /// <summary>
        /// BGM maps a raw 0–0.5 range to 0–1. A volume of 0.25 reads as 0.5, and setting 1 stores
        /// 0.5. Anything above 0.5, such as the 0.8 default, reads as 1 because InverseLerp clamps.
        /// </summary>
        public float NormalizedBGMVolume { get { var min = 0f; var max = 0.5f; return Mathf.InverseLerp(min, max, BGMVolume); } set { var min = 0f; var max = 0.5f; BGMVolume = Mathf.Lerp(min, max, value); } }
        /// <summary>
        /// The other three volumes use the full 0–1 range, so the normalized and raw values are
        /// equal within it.
        /// </summary>
        public float NormalizedVoiceVolume { get { var min = 0f; var max = 1f; return Mathf.InverseLerp(min, max, VoiceVolume); } set { var min = 0f; var max = 1f; VoiceVolume = Mathf.Lerp(min, max, value); } }
        public float NormalizedSEVolume { get { var min = 0f; var max = 1f; return Mathf.InverseLerp(min, max, SEVolume); } set { var min = 0f; var max = 1f; SEVolume = Mathf.Lerp(min, max, value); } }
        public float NormalizedSystemSEVolume { get { var min = 0f; var max = 1f; return Mathf.InverseLerp(min, max, SystemSEVolume); } set { var min = 0f; var max = 1f; SystemSEVolume = Mathf.Lerp(min, max, value); } }

        private void Awake()
        {
            Init();
            Sound.SoundManager.SetBGMVolume(BGMVolume);
            Sound.SoundManager.SetSEVolume(SEVolume);
            Sound.SoundManager.SetSystemSEVolume(SystemSEVolume);
            Sound.SoundManager.SetVoiceVolume(VoiceVolume);
        }
        public void Init()
        {
            // The defaults must be taken before LoadAllSettings, or they would hold saved values
            // instead of the inspector's.
            defaultBGMVolume = BGMVolume;
            defaultVoiceVolume = VoiceVolume;
            defaultSEVolume = SEVolume;
            defaultSystemSEVolume = SystemSEVolume;
            LoadAllSettings();
            Instance = this;
        }
        public void SetDefaultValue(int windowNum = -1)
        {
            SetDefaultValueSound();
        }
        /// <summary>
        /// Only the fields change here; nothing writes PlayerPrefs or calls the sound manager.
        /// </summary>
        public void SetDefaultValueSound()
        {
            BGMVolume = defaultBGMVolume;
            VoiceVolume = defaultVoiceVolume;
            SEVolume = defaultSEVolume;
            SystemSEVolume = defaultSystemSEVolume;
        }

        
        public void SaveAllSettings()
        {
            SaveValue("BGMVolume", BGMVolume);
            SaveValue("VoiceVolume", VoiceVolume);
            SaveValue("SEVolume", SEVolume);
            SaveValue("SystemSEVolume", SystemSEVolume);
        }
        public void LoadAllSettings()
        {
            LoadValue("BGMVolume", ref BGMVolume);
            LoadValue("VoiceVolume", ref VoiceVolume);
            LoadValue("SEVolume", ref SEVolume);
            LoadValue("SystemSEVolume", ref SystemSEVolume);
        }

        public static void SaveValue(string key, int value) { PlayerPrefs.SetInt(key, value); }
        /// <summary>
        /// Each LoadValue passes the current item as the PlayerPrefs fallback, so a missing key
        /// leaves item unchanged; the result is written back through ref and also returned.
        /// </summary>
        public static int LoadValue(string key, ref int item) { var value = PlayerPrefs.GetInt(key, item); item = value; return value; }
        public static void SaveValue(string key, float value) { PlayerPrefs.SetFloat(key, value); }
        public static float LoadValue(string key, ref float item) { var value = PlayerPrefs.GetFloat(key, item); item = value; return value; }
        public static void SaveValue(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
        /// <summary>
        /// Bools are stored as 1 or 0, and any stored int other than 1 reads back as false.
        /// </summary>
        public static bool LoadValue(string key, ref bool item) { var value = PlayerPrefs.GetInt(key, item ? 1 : 0) == 1; item = value; return value; }
        public static void SaveValue(string key, string value) { PlayerPrefs.SetString(key, value); }
        public static string LoadValue(string key, ref string item) { var value = PlayerPrefs.GetString(key, item); item = value; return value; }

        public static void SaveValue(string key, List<float> item)
        {
            for (int i = 0; i < item.Count; i++)
            {
                var value = item[i];
                // The index is appended to the key, so "Vol" with three items writes "Vol0",
                // "Vol1" and "Vol2".
                SaveValue(key + i, value);
            }
        }
        public static List<float> LoadValue(string key, ref List<float> item)
        {
            // Only the first index key is checked; if it is absent, the list comes back untouched.
            if (!PlayerPrefs.HasKey(key + 0)) return item;

            List<float> newValues = new List<float>();
            // The count comes from the passed list, not from storage. For example, a list of 2
            // reads only key0 and key1, so extra saved entries are ignored and absent ones keep
            // their current values.
            for (int i = 0; i < item.Count; i++)
            {
                var value = item[i];
                newValues.Add(LoadValue(key + i, ref value));
            }
            // item is replaced by a new list, so other references to the old list keep the old
            // values.
            item = newValues;
            return newValues;
        }


        public static void SaveValue(string key, List<int> item)
        {
            for (int i = 0; i < item.Count; i++)
            {
                var value = item[i];
                SaveValue(key + i, value);
            }
        }
        public static List<int> LoadValue(string key, ref List<int> item)
        {
            if (!PlayerPrefs.HasKey(key + 0)) return item;

            List<int> newValues = new List<int>();
            for (int i = 0; i < item.Count; i++)
            {
                var value = item[i];
                newValues.Add(LoadValue(key + i, ref value));
            }
            item = newValues;
            return newValues;
        }


        public static void SaveValue(string key, List<bool> item)
        {
            for (int i = 0; i < item.Count; i++)
            {
                var value = item[i];
                SaveValue(key + i, value);
            }
        }
        public static List<bool> LoadValue(string key, ref List<bool> item)
        {
            if (!PlayerPrefs.HasKey(key + 0)) return item;

            List<bool> newValues = new List<bool>();
            for (int i = 0; i < item.Count; i++)
            {
                var value = item[i];
                // Each entry goes through the 1/0 bool mapping.
                newValues.Add(LoadValue(key + i, ref value));
            }
            item = newValues;
            return newValues;
        }
    }
}
