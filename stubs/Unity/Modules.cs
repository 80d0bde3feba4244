// Stand-in for Unity's navigation (UnityEngine.AI: a NavMeshAgent that walks straight, no navmesh)
// and scene loading (UnityEngine.SceneManagement: scenes are builders the host registers).
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    /// <summary>Walks straight to its destination on the ground plane (no navmesh), each fixed step.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        Vector3 goal;
        bool hasGoal;

        public bool SetDestination(Vector3 target)
        {
            goal = target;
            hasGoal = true;
            return true;
        }

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        internal void Move(float step)
        {
            Vector3 offset = Flat(goal - transform.position);
            float distance = offset.magnitude;
            float curStep = Mathf.Min(step, distance - stoppingDistance);
            if (isStopped || !hasGoal || curStep <= 0f)
                return;
            Vector3 direction = offset / distance;
            transform.position += direction * curStep;
            transform.rotation = Quaternion.LookRotation(direction);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
        /// <summary>Stand-in only: what builds each scene, by build index (the host registers them).</summary>
        public static readonly Dictionary<int, Action> builders = new();

        public static void LoadScene(int sceneBuildIndex)
        {
            Host.ClearScene();
            if (builders.TryGetValue(sceneBuildIndex, out Action build))
                build();
            else
                Debug.LogError("Scene " + sceneBuildIndex + " is not registered");
        }

        /// <summary>Progress rises to 0.9 over ten frames; the next frame loads the scene and sets isDone.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            AsyncOperation op = new AsyncOperation { scene = sceneBuildIndex };
            Host.loads.Add(op);
            return op;
        }
    }
}
