// Stand-in for the Unity engine (a host program, not rebuilt here): navigation, scene loading and
// serialization, as far as the game's scripts and the start call them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.AI
{
    // Walks its transform straight toward the destination at speed, keeping its height.
    public class NavMeshAgent : MonoBehaviour
    {
        public float speed;
        public Vector3 velocity;
        Vector3? destination;

        public void SetDestination(Vector3 target) => destination = target;

        void Update()
        {
            if (destination is not Vector3 target) return;
            var from = transform.position;
            var way = new Vector3(target.x, from.y, target.z) - from;
            float step = MathF.Min(way.magnitude, speed * Time.deltaTime);
            var to = way.magnitude > 0 ? from + way * (step / way.magnitude) : from;
            velocity = (to - from) * (1 / Time.deltaTime);
            transform.position = to;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scenes in build order, registered by the host.
        public static readonly List<Action> scenes = new List<Action>();

        // Clears the scene, builds the new one, then wakes its active objects.
        public static void LoadScene(int index)
        {
            foreach (var g in Engine.objects.ToList()) g.Kill();
            Engine.building = true;
            scenes[index]();
            Engine.building = false;
            foreach (var g in Engine.objects.ToList()) if (g.transform.parent == null && g.activeSelf) g.Wake();
        }
    }
}
