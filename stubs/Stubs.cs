// Plain stand-ins for Unity, BepInEx, Photon PUN and PEAK, which cannot run here
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Photon.Pun;
using UnityEngine;

namespace UnityEngine
{
    public enum KeyCode
    {
        F5
    }

    public static class Input
    {
        internal static KeyCode? down;

        public static bool GetKeyDown(KeyCode key) => down == key;
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Random
    {
        static readonly System.Random random = new();

        public static int Range(int min, int max) => random.Next(min, max);

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public struct Quaternion
    {
        public static Quaternion identity;
    }

    public class Transform
    {
        public Vector3 position;
    }

    public class GameObject
    {
        public Transform transform = new();
        readonly List<MonoBehaviour> components = new();

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T { transform = transform };
            components.Add(component);
            // Unity runs Start later, just before the object's first Update, but this stub runs it
            // inside AddComponent.
            component.Send("Start"); // before the first Update
            return component;
        }

        public MonoBehaviour GetComponent(string type) => components.Find(c => c.GetType().Name == type);
    }

    public record struct WaitForSeconds(float seconds);

    public class MonoBehaviour
    {
        const float Step = 1f / 64; // a power of two, so game time adds up exactly
        static float time;
        public Transform transform;
        readonly List<(IEnumerator routine, float at)> routines = new();

        // null resumes on the next frame, WaitForSeconds once its time has passed
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                routines.Add((routine, time + ((routine.Current as WaitForSeconds?)?.seconds ?? 0)));
            }
        }

        // A frame: Update, then the coroutines that are due
        public void Frame(KeyCode? key = null)
        {
            Input.down = key;
            Time.deltaTime = Step;
            time += Step;
            Send("Update");
            var due = routines.FindAll(r => r.at <= time);
            routines.RemoveAll(due.Contains);
            due.ForEach(r => StartCoroutine(r.routine));
        }

        public void Run(float seconds)
        {
            for (var i = 0; i < seconds / Step; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Only non-public instance methods are found here, so a public Update or Start would never
        /// run in this stub. Unity calls them whatever their access.
        /// </summary>
        internal void Send(string message) => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(this, null);
    }
}

namespace BepInEx
{
    public class BepInPlugin(string guid, string name, string version) : Attribute;

    public class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger = new();
    }

    public class ManualLogSource
    {
        public void LogInfo(string message) => Console.WriteLine("[Info] " + message);

        public void LogWarning(string message) => Console.WriteLine("[Warning] " + message);
    }
}

namespace Photon.Realtime
{
    public record struct Player(int ActorNumber, string NickName);
}

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        public static bool IsConnected, InRoom, IsMasterClient;
        public static Photon.Realtime.Player[] PlayerList;

        public static GameObject InstantiateRoomObject(string prefab, Vector3 position, Quaternion rotation)
        {
            var obj = new GameObject();
            obj.transform.position = position;
            // The prefab name and the rotation are ignored, so every call yields a Scoutmaster.
            // Photon instead instantiates whichever named prefab it is given.
            obj.AddComponent<Scoutmaster>(); // the only prefab: Character_Scoutmaster
            return obj;
        }
    }

    public class PhotonView
    {
        public int ViewID;
    }
}

// PEAK's own types
public class Character : MonoBehaviour
{
    public string characterName;
    public PhotonView photonView = new();
}

public static class PlayerHandler
{
    public static Dictionary<int, Character> characters = new();

    public static bool TryGetCharacter(int actor, out Character character) => characters.TryGetValue(actor, out character);
}

public class Scoutmaster : MonoBehaviour
{
    // null drops the target
    void SetCurrentTarget(Character target, float seconds) =>
        Console.WriteLine($"Scoutmaster at {transform.position} chases {target?.characterName ?? "no one"} for {seconds} s.");
}
