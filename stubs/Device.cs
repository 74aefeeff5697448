// Stand-in for Unity's device and player services: time, touch input, screen, log, random numbers and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;

        /// <summary>
        /// The frame's seconds times timeScale.
        /// </summary>
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }
    }

    public static class Input
    {
        /// <summary>
        /// The touches of the current frame, set by the host.
        /// </summary>
        public static Touch[] touches = new Touch[0];

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        /// <summary>
        /// As on a phone, the frame in which a touch begins counts as a press of the left button.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && touches.Any(touch => touch.phase == TouchPhase.Began);
        }
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static float value
        {
            get { return (float)generator.NextDouble(); }
        }

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return minInclusive < maxExclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }
    }

    /// <summary>
    /// Kept in a small file in the working directory, so that it outlives a restart.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string Path = "PlayerPrefs.txt";

        public static int GetInt(string key)
        {
            return Read().TryGetValue(key, out int value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> values = Read();
            values[key] = value;
            File.WriteAllLines(Path, values.Select(pair => pair.Key + "=" + pair.Value));
        }

        private static Dictionary<string, int> Read()
        {
            return File.Exists(Path) ? File.ReadAllLines(Path).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1])) : new Dictionary<string, int>();
        }
    }
}
