/*
 * Shows one entry of a local board at a time: its rank, the team's monkey and hat sprites, and its
 * score. Init takes a copy of the board and shows the top entry, ToNext steps one entry down the
 * list, and Refresh starts again from the top.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ProtectedSaveFiles.Basic;
using ProtectedSaveFiles.SaveVariables;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NextHighscoreView : MonoBehaviour
 {
     private PlayerConfigManager pcManager;
     
     /// <summary>
     /// Score of the entry on screen, updated on every switch.
     /// </summary>
     [HideInInspector] public int score;
     private List<HighscoreDataBundle.HighscoreEntryData> entriesToTrack;

     public TMP_Text rankLabel;
     public Image monkeySpriteImage;
     public Image hatSpriteImage;
     public TMP_Text scoreLabel;

     /// <summary>
     /// Position in entriesToTrack of the entry on screen; it only grows until Init resets it to 0.
     /// </summary>
     private int currentlyTrackedEntryIndex;

     private void Awake() {
         pcManager = FindObjectOfType<PlayerConfigManager>();
     }

     public void Init(int amtOfPlayers) {
         entriesToTrack = amtOfPlayers switch {
             2 => SaveController.Data.highscoreData.localLeaderboard2P.ToList(),
             3 => SaveController.Data.highscoreData.localLeaderboard3P.ToList(),
             4 => SaveController.Data.highscoreData.localLeaderboard4P.ToList(),
             _ => SaveController.Data.highscoreData.localLeaderboard1P.ToList()
         };

         // An empty board leaves the labels and the index as they were.
         if (entriesToTrack.Count > 0) {
             currentlyTrackedEntryIndex = 0;
             AssignToNewEntry();
         }
     }

     public void ToNext() {
         // Stops at the last entry; the sound plays only when the view actually moves.
         if (currentlyTrackedEntryIndex < entriesToTrack.Count - 1) {
             GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.Fall);
             currentlyTrackedEntryIndex += 1;
             AssignToNewEntry();
         }
     }

     private IEnumerator _PlayOvertakeAnimation() {
         yield return new WaitForSeconds(1f);
     }
     
     private void AssignToNewEntry() {
         var cachedEntry = entriesToTrack[currentlyTrackedEntryIndex];
         score = cachedEntry.score;

         int cachedIndex = entriesToTrack.IndexOf(cachedEntry);
         // IndexOf returns the first equal entry. The index is zero-based and the rank one-based,
         // so the top entry is shown as "#1".
         rankLabel.text = "#" + (cachedIndex + 1);
         
         // Ranks 1 and 2 (indexes 0 and 1) get the grinning and smiling sprites; everything else
         // gets the neutral sprite.
         if (cachedIndex == 0) {
             monkeySpriteImage.sprite = pcManager.GetMonkeySpriteByUID(cachedEntry.monkeySpriteUID).spriteGrinning;
         }else if (cachedIndex == 1) {
             monkeySpriteImage.sprite = pcManager.GetMonkeySpriteByUID(cachedEntry.monkeySpriteUID).spriteSmiling;
         }else {
             monkeySpriteImage.sprite = pcManager.GetMonkeySpriteByUID(cachedEntry.monkeySpriteUID).spriteNeutral;
         }

         // Sprites are looked up in PlayerConfigManager by the UIDs stored in the entry.
         hatSpriteImage.sprite = pcManager.GetHatSpriteByUID(cachedEntry.hatSpriteUID).sprite;
         scoreLabel.text = cachedEntry.score.ToString();
     }

     public void Refresh(int amtOfPlayers) {
         // Re-reads save data and goes back to the top entry.
         Init(amtOfPlayers);
     }
 }
