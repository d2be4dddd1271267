/*
 * Shows one menu panel at a time: the main menu, the next-round menu with the round's points and
 * the score, and the game-over menu with the final score. The panels' buttons are wired by the
 * scene to GameController's StartNewGame and StartRound.
 */
using MaskGame.Gameplay;
using TMPro;
using UnityEngine;

namespace MaskGame.UI
{
    public class MenuController : MonoBehaviour
    {
        public static MenuController Instance { get; private set; }

        [Header("Panels")]
        [SerializeField] private GameObject _mainMenu;
        [SerializeField] private GameObject _nextRoundMenu;
        [SerializeField] private GameObject _gameOverMenu;

        [Header("Texts")]
        [SerializeField] private TMP_Text _roundPointsText;
        [SerializeField] private TMP_Text _nextRoundScoreText;
        [SerializeField] private TMP_Text _gameOverScoreText;

        private void Awake()
        {
            Instance = this;
        }

        public void OpenMainMenu()
        {
            ShowOnly(_mainMenu);
        }

        public void OpenNextRoundMenu()
        {
            _roundPointsText.text = $"Round points: {ScoreManager.GetLastPointsAdded():0}";
            _nextRoundScoreText.text = $"Score: {ScoreManager.GetScore():0}";
            ShowOnly(_nextRoundMenu);
        }

        public void OpenGameOverMenu()
        {
            _gameOverScoreText.text = $"Final score: {ScoreManager.GetScore():0}";
            ShowOnly(_gameOverMenu);
        }

        public void CloseMenus()
        {
            ShowOnly(null);
        }

        private void ShowOnly(GameObject panel)
        {
            _mainMenu.SetActive(panel == _mainMenu);
            _nextRoundMenu.SetActive(panel == _nextRoundMenu);
            _gameOverMenu.SetActive(panel == _gameOverMenu);
        }
    }
}
