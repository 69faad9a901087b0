using Core.Behaviour;
using Velnelin.Controls.DialogBox;
using Scenes.Battle.Character;
using Scenes.Loading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Scenes
{
    public class GameScene : GameBehaviour
    {
        public static GameScene Instance;

        public Scenes.Loading.Loading Loading;
        public GameObject SimpleLoading;
        public Camera ProvisionalCamera;
        public AudioSource BGM;
        public float BgmVolume = 80.0f;

        public Transform DialogBoxs;
        public DialogBox DialogBoxPrefab;
        public DialogBox MessageBoxPrefab;
        public RawImage TapEffectorRenderTexture;

        public GameScene()
        {
            Instance = this;
        }

        /// <summary>
        /// ダイアログボックスを作成
        /// </summary>
        public DialogBox CreateDialogBox(string title, string description, DialogBox.ButtonAction[] buttons,
            UnityEngine.Events.UnityAction closeButton = null, DialogBox dialogBoxPrefab = null, bool destroyOnClose = false)
        {
            dialogBoxPrefab = dialogBoxPrefab ? dialogBoxPrefab : DialogBoxPrefab;
            DialogBox dialogBox = Object.Instantiate(dialogBoxPrefab, DialogBoxs);
            dialogBox.Initialize(title, description, buttons, closeButton, destroyOnClose);
            return dialogBox;
        }

        /// <summary>
        /// ジェネリクスでメッセージボックスを作成
        /// 指定したプレハブ型を返すのでキャストなしで使用できる
        /// </summary>
        public T CreateMessageBox<T>(string title, string description, DialogBox.ButtonAction[] buttons,
            UnityEngine.Events.UnityAction closeButton = null, T dialogBoxPrefab = null, bool destroyOnClose = false) where T : DialogBox
        {
            return CreateDialogBox(title, description, buttons, closeButton, dialogBoxPrefab, destroyOnClose) as T;
        }

        /// <summary>
        /// メッセージのみのダイアログボックスを作成
        /// </summary>
        public DialogBox CreateMessageBox(string message, DialogBox.ButtonAction[] buttons,
            UnityEngine.Events.UnityAction closeButton = null, DialogBox dialogBoxPrefab = null, bool destroyOnClose = false)
        {
            dialogBoxPrefab = dialogBoxPrefab ? dialogBoxPrefab : MessageBoxPrefab;
            DialogBox dialogBox = Object.Instantiate(dialogBoxPrefab, DialogBoxs);
            dialogBox.Initialize(null, message, buttons, closeButton, destroyOnClose);
            return dialogBox;
        }

        /// <summary>
        /// ジェネリクスでメッセージのみのダイアログボックスを作成
        /// </summary>
        public T CreateMessageBox<T>(string message, DialogBox.ButtonAction[] buttons,
            UnityEngine.Events.UnityAction closeButton = null, T dialogBoxPrefab = null, bool destroyOnClose = false) where T : DialogBox
        {
            return this.CreateMessageBox(message, buttons, closeButton, (DialogBox)dialogBoxPrefab, destroyOnClose) as T;
        }

        public void StartSimpleLoading()
        {
            // ★ローディング演出を表示
            SimpleLoading.gameObject.SetActive(true);
        }

        public void EndSimpleLoading()
        {
            // ★ローディング演出を終了
            SimpleLoading.gameObject.SetActive(false);
        }

        public void StartLoading()
        {
            Loading.gameObject.SetActive(true);
        }

        public void EndLoading()
        {
            Loading.gameObject.SetActive(false);
        }

        public override async Task OnLoadStart()
        {
            StartLoading();

            // ダイアログボックスを消す
            foreach (var dialogBox in DialogBoxs.GetComponentsInChildren<DialogBox>())
            {
                await dialogBox.CloseAsync();
                if (dialogBox != null && dialogBox.gameObject != null)
                    Destroy(dialogBox.gameObject);
            }

            if (ProvisionalCamera != null)
            {
                ProvisionalCamera.gameObject.SetActive(true);
            }
            await Loading.FadeIn(false);
        }

        public override async Task OnLoadEnd()
        {
            EndSimpleLoading();

            if (ProvisionalCamera != null)
            {
                ProvisionalCamera.gameObject.SetActive(false);
            }
            await Loading.FadeOut(false);
        }

        public override async Task OnFastLoadStart()
        {
            StartSimpleLoading();

            if (ProvisionalCamera != null)
            {
            }
        }
        public override async Task OnFastLoadEnd()
        {
            EndSimpleLoading();

            if (ProvisionalCamera != null)
            {
            }
        }


        public override Task OnReloadStart()
        {
            if (ProvisionalCamera != null)
            {
                ProvisionalCamera.gameObject.SetActive(true);
            }

            return Task.CompletedTask;
        }

        public override Task OnReloadEnd()
        {
            if (ProvisionalCamera != null)
            {
                ProvisionalCamera.gameObject.SetActive(false);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// プログレス演出
        /// </summary>
        public override void Process(float percentage)
        {
            Loading.Process(percentage);
        }
    }
}
