/*
 * Keeps all game progress in one static SaveDataItem and stores it as a single binary-serialized
 * file under the persistent data folder. Initialize calls Load. If the file exists, Load
 * deserializes it into Data. If it does not, Load creates the folder and, if Data is still null,
 * sets it to a fresh SaveDataItem. Save writes the whole Data object back into that folder,
 * replacing the file.
 */
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using Scenes.Zukan;
using Common.Definitions;
using System.Runtime.Serialization.Formatters.Binary;

namespace Common
{
    public class SaveManager : MonoBehaviour
    {
        /// <summary>
        /// Resolved once, when the class is first used; the trailing slash lets file names be
        /// appended directly.
        /// </summary>
        private static readonly string SavePath = Application.persistentDataPath + "/SaveData/";

        /// <summary>
        /// セーブデータの格納
        /// </summary>
        [System.Serializable]
        public class SaveDataItem
        {
            /// <summary>ステータス画面：図鑑アイテムリスト</summary>
            public List<ZukanItem> ZukanItemList;
            /// <summary>ステータス画面：スキルステータス</summary>
            public Dictionary<string, SkillStatus> SkillStatuss;
            /// <summary>ステータス画面：スキルポジション</summary>
            public Dictionary<SkillPanelPosition, string> SkillPanel;
            /// <summary>図鑑シーンで取れる敵図鑑ステータス</summary>
            public Dictionary<string, ZukanStatus> EnemyZukanStatuses;
            /// <summary>クエストステータス</summary>
            public Dictionary<string, QuestStatus> QuestStatus;
        }
        /// <summary>セーブデータのアイテム</summary>
        public static SaveDataItem Data;

        /// <summary>
        /// セーブマネージャの初期化処理
        /// </summary>
        public static void Initialize()
        {
            Load();
        }

        /// <summary>
        /// セーブ処理
        /// </summary>
        public static void Save()
        {
            // FileMode.Create truncates any existing file, so each save fully replaces the
            // previous one.
            using (var fileStream = new FileStream(SavePath + "SaveData.sav", FileMode.Create, FileAccess.Write))
            {
                var bfomatter = new BinaryFormatter();
                bfomatter.Serialize(fileStream, Data);
            }
        }

        /// <summary>
        /// ロード処理
        /// </summary>
        public static void Load()
        {
            string savePath = SavePath + @"SaveData.sav";
            if (File.Exists(savePath))
            {
                using (var fileStream = new FileStream(savePath, FileMode.Open, FileAccess.Read))
                {
                    var bfomatter = new BinaryFormatter();
                    // The as cast gives null instead of throwing when the stream holds another
                    // type, and this branch does not call IntializeDataWhenNull afterwards.
                    Data = bfomatter.Deserialize(fileStream) as SaveDataItem;
                }
            }
            else
            {
                // 二重保存防止
                if (!Directory.Exists(SavePath))
                {
                    Directory.CreateDirectory(SavePath);
                }

                // セーブデータ初期化
                IntializeDataWhenNull();
            }
        }

        /// <summary>
        /// セーブデータをロードしてなかった時の初期化処理
        /// </summary>
        public static void IntializeDataWhenNull()
        {
            // Data that is already loaded is left alone; a new SaveDataItem starts with every
            // collection null.
            if (Data == null)
                Data = new SaveDataItem();
        }
    }
}
