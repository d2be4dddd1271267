/*
 * Counts elapsed time up toward a limit each frame and raises events as it starts, ticks, pauses,
 * stops and expires. A lazy static lookup makes the single timer reachable even before its own
 * Awake, and StartTimer must be called to arm it for each round.
 */
using System;
using UnityEngine;

namespace MaskGame.Gameplay
{
    public class GameTimer : MonoBehaviour
    {
        public event Action OnTimerStarted;
        public event Action OnTimerEnded;
        public event Action<bool> OnTimerPaused;
        public event Action OnTimerStopped;
        public event Action OnTimerTicked;

        private static GameTimer _instance;
        public static GameTimer Instance
        {
            get
            {
                // Falls back to searching the scene, so callers get the timer regardless of script
                // execution order.
                if (_instance == null) _instance = FindAnyObjectByType<GameTimer>();
                return _instance;
            }
            private set => _instance = value;
        }

        private float _maxTimer;
        private float _currentTimer;
        private bool _timerActive;

        void Awake()
        {
            _timerActive = false;
            if (Instance == null) Instance = this;
            else if (Instance != this) Destroy(this);
        }

        private void Update()
        {
            TickTimer();
        }

        private void TickTimer()
        {
            if (_timerActive)
            {
                _currentTimer += Time.deltaTime;
                OnTimerTicked?.Invoke();
                // Expiry fires once: the flag is cleared after the event, so later frames stop
                // ticking. Elapsed time can overshoot the limit by up to one frame's delta, which
                // makes GetTimeLeft slightly negative.
                if (_currentTimer >= _maxTimer)
                {
                    OnTimerEnded?.Invoke();
                    _timerActive = false;
                }
            }
        }

        public void StartTimer(float time)
        {
            _maxTimer = time;
            _currentTimer = 0;
            _timerActive = true;
            OnTimerStarted?.Invoke();
        }

        public void PauseTimer(bool pause)
        {
            // Pausing acts only on a running timer and resuming only on an inactive one, so
            // repeated calls raise no duplicate events.
            if (_timerActive != pause) return;
            _timerActive = !pause;
            OnTimerPaused?.Invoke(pause);
        }

        public void StopTimer()
        {
            _timerActive = false;
            // After a stop, GetTimeLeft returns 0.
            _maxTimer = _currentTimer = 0;
            OnTimerStopped?.Invoke();
        }

        public float GetTimeLeft()
        {
            return _maxTimer - _currentTimer;
        }

        public float GetCurrentTime()
        {
            return _currentTimer;
        }

        public float GetMaxTime()
        {
            return _maxTimer;
        }

        public bool IsTimerActive()
        {
            return _timerActive;
        }
    }
}
