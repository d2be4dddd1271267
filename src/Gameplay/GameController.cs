/*
 * Drives the round loop. It starts a game, regenerates the city and restarts a shrinking timer
 * each round, then reacts to the two ways a round ends. A started heist records the score, stops
 * the timer and opens the next-round menu; an expired timer disables the player and opens the
 * game-over menu. The time limit and round counter carry over between rounds and are reset only by
 * StartNewGame.
 */
using MaskGame.UI;
using MaskGame.Audio;
using UnityEngine;
using MaskGame.Controls;
using MaskGame.Core;

namespace MaskGame.Gameplay
{
    public class GameController : MonoBehaviour
    {
        [Header("Game Settings")]
        [SerializeField] private float _initialTimeLimit = 90;
        /// <summary>
        /// Fraction removed from the time limit at the start of every round; 0.1 keeps 90 percent
        /// of the previous limit.
        /// </summary>
        [SerializeField] private float _procentualTimerLossPerRound = 0.1f;

        [Header("Scene Objects")]
        [SerializeField] private Player _player;
        [SerializeField] private GameObject _npc1;
        [SerializeField] private GameObject _npc2;

        private float _currentTimeLimit;
        private int _currentRound;

        private void Start()
        {
            _player.ToggleControlls(false);
            MenuController.Instance.OpenMainMenu();
        }

        private void OnEnable()
        {
            Heist.OnHeistStarted += Heist_OnHeistStarted;
            // GameTimer.Instance looks the timer up lazily, so subscribing here works even if the
            // timer's Awake has not run yet.
            GameTimer.Instance.OnTimerEnded += GameTimer_OnTimerEnded;
        }

        private void OnDisable()
        {
            Heist.OnHeistStarted -= Heist_OnHeistStarted;
            // The timer may already be gone during scene teardown, hence the null check.
            if (GameTimer.Instance != null)
            {
                GameTimer.Instance.OnTimerEnded -= GameTimer_OnTimerEnded;
            }
        }

        public void StartNewGame()
        {
            Debug.Log("Start new game");
            ScoreManager.ResetScore();
            _currentRound = 0;
            // Pre-divides so that the first StartRound's multiplication lands exactly on the
            // initial limit: 90 / 0.9 = 100, then 100 × 0.9 = 90 for the first round, 81 for the
            // next and 72.9 after that.
            _currentTimeLimit = _initialTimeLimit / (1 - _procentualTimerLossPerRound);
            StartRound();
        }

        public void StartRound()
        {
            Debug.Log("Start round");
            // Characters are hidden while the old city is destroyed and the new one built, then
            // re-enabled at the new spawn point.
            _player.gameObject.SetActive(false);
            _npc1.SetActive(false);
            _npc2.SetActive(false);
            CityGenerator.Instance.GenerateCity();
            SpawnCharacters();

            // Clearing raises the inventory change event, so worn mask visuals reset along with
            // the contents.
            _player.Inventory.Clear();
            MenuController.Instance.CloseMenus();
            _currentRound++;
            _currentTimeLimit *= 1 - _procentualTimerLossPerRound;
            GameTimer.Instance.StartTimer(_currentTimeLimit);
            MusicController.Instance.PlayMusic();
        }

        private void SpawnCharacters()
        {
            _player.gameObject.SetActive(true);
            _npc1.SetActive(true);
            _npc2.SetActive(true);
            Vector3 characterPosition = CityGenerator.Instance.GetPlayerSpawnTransform().position;
            _player.transform.position = characterPosition;
            _player.ToggleControlls(true);
            // The NPCs flank the player 1.5 units to each side along the player's current right
            // vector.
            _npc1.transform.position = characterPosition + 1.5f * _player.transform.right;
            _npc2.transform.position = characterPosition - 1.5f * _player.transform.right;
        }

        private void Heist_OnHeistStarted(HeistData heistData)
        {
            // The score must read the time left before StopTimer runs, because StopTimer zeroes
            // both the limit and the elapsed time.
            ScoreManager.AddScore(GameTimer.Instance.GetTimeLeft(), Player.Instance.Inventory, CityGenerator.Instance.GetHeistData(), _currentRound);
            GameTimer.Instance.StopTimer();
            MenuController.Instance.OpenNextRoundMenu();
            MusicController.Instance.StopMusic();
        }

        private void GameTimer_OnTimerEnded()
        {
            _player.ToggleControlls(false);
            MenuController.Instance.OpenGameOverMenu();
            MusicController.Instance.StopMusic();
        }
    }
}
