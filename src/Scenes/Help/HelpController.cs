/*
 * Pages through a list of help sprites. Enabling the object resets it to the first page. Each
 * screen tap moves forward one page until the last page, where a tap plays the cancel sound and
 * hides the object instead. The back button is hidden on the last page.
 */
using Common.Definitions;
using Common.Sound;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Scenes.Help
{
    public class HelpController : MonoBehaviour
    {
        [NonSerialized]
        public int CurrentPage = 0;
        [Header("ヘルプ画像一覧")]
        public List<Sprite> HelpSprites;
        public Image HelpImage;
        public NumberText PageIndex;
        public NumberText PageCount;
        public Button BackButton;
        public Button ScreenButton;

        void OnEnable()
        {
            // The page is reset on every enable, so reopening help always starts at page 0. With
            // an empty HelpSprites list, the index in ShowPage throws.
            CurrentPage = 0;
            ShowPage(CurrentPage);
            PageCount.num = HelpSprites.Count;
        }

        public void OnTapScreenButton()
        {
            // With 5 sprites, taps on pages 0 to 3 advance and the tap on page 4 closes.
            if (CurrentPage == HelpSprites.Count - 1)
            {
                SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Cancel").AudioClip);
                CloseHelp();
            }
            else
            {
                SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);
                ShowPage(++CurrentPage);
            }
        }

        public void OnTapBackButton()
        {
            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Cancel").AudioClip);
            CloseHelp();
        }

        public void ShowPage(int index)
        {
            HelpImage.sprite = HelpSprites[index];
            // The counter is 1-based, so index 0 shows as 1.
            PageIndex.num = index + 1;
            BackButton.gameObject.SetActive(index != (HelpSprites.Count - 1));
        }

        public void CloseHelp()
        {
            gameObject.SetActive(false);
        }
    }
}
