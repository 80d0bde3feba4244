// Scene 1's battle side: the SceneManager with two bases, their looks per level, towers, shells,
// the unit prefab, the battle cameras and the unit preview. The model is a blank placeholder.
using System.Collections.Generic;
using System.IO;
using AmbientSounds;
using CymeRo;
using CymeRo.Controller;
using CymeRo.System;
using CymeRo.UI;
using FIMSpace.FOptimizing;
using UnityEngine;
using UnityEngine.AI;

namespace Example
{
    /// <summary>The races' data file as JsonUtility reads it.</summary>
    [System.Serializable]
    public class RaceData
    {
        /// <summary>
        /// JsonUtility fills these lists by matching field names to the file's keys, so renaming a
        /// field stops that list from loading.
        /// </summary>
        public List<UnitRace> unitRaces;
        public List<AIBehavior> aIBehaviors;
    }

    public static partial class Scenes
    {
        /// <summary>
        /// Reads and parses Races.json from the application's base directory on every call, so each
        /// caller gets its own RaceData. BuildBattle shares one result between both bases, while
        /// BuildRenderObject loads a separate one. A missing file throws from File.ReadAllText.
        /// </summary>
        public static RaceData LoadRaces()
        {
            return JsonUtility.FromJson<RaceData>(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Races.json")));
        }

        /// <summary>
        /// Solid spheres (trigger false) act as bodies, and trigger spheres act as search zones.
        /// </summary>
        static SphereCollider Sphere(GameObject obj, float radius, bool trigger)
        {
            SphereCollider sphere = obj.AddComponent<SphereCollider>();
            sphere.radius = radius;
            sphere.isTrigger = trigger;
            return sphere;
        }

        /// <summary>A unit's or building's search zone, on a child of its own.</summary>
        static void Finder(Unit unit, float radius)
        {
            // The zone lives on a child named targetFinde, so its trigger sphere stays apart from
            // the owner's solid body sphere on the root.
            TargetFinde finde = Add<TargetFinde>(unit.transform, "targetFinde");
            finde.unit = unit;
            finde.targetFindeZone = Sphere(finde.gameObject, radius, true);
        }

        /// <summary>A base's look at one level: hit points in front, towers at the corners.</summary>
        static GameObject BaseLevel(int level, GameObject shell)
        {
            // Builds one look as a prefab whose BaseComponents lists its hit points and its
            // towers.
            GameObject root = Child(null, "BaseLevel" + level);
            BaseComponents components = root.AddComponent<BaseComponents>();
            for (int i = 0; i < 4; i++)
            {
                BaseHitPoint point = Add<BaseHitPoint>(root.transform, "hitPoint" + i);
                // Hit points 0 and 1 are melee at z 4, with x -3 and 3. Points 2 and 3 are range
                // at z 8, with the same two x values.
                point.typeHitPoint = i < 2 ? AttackType.melee : AttackType.range;
                point.transform.localPosition = new Vector3(i % 2 == 0 ? -3f : 3f, 0f, i < 2 ? 4f : 8f);
                (i < 2 ? components.hitPointsMelee : components.hitPointsRange).Add(point);
            }
            // Level n gets n + 1 towers: 2 at level 1 and 4 at level 3. They fill the corners in
            // the order (-6, 6), (6, 6), (-6, -6), (6, -6), all at height 8.
            for (int i = 0; i < level + 1; i++)
            {
                BaseAttackPoint tower = Add<BaseAttackPoint>(root.transform, "tower" + i);
                tower.transform.localPosition = new Vector3(i % 2 == 0 ? -6f : 6f, 8f, i < 2 ? 6f : -6f);
                // Damage grows by 6 a level: 18 at level 1, 24 at level 2 and 30 at level 3. Range
                // and cooldown stay fixed.
                tower.damage = 12f + 6f * level;
                tower.distanceAttack = 18f;
                tower.cooldown = 1.5f;
                // Every tower of every look fires the same shell prefab.
                tower.shell = shell;
                components.attackPoints.Add(tower);
            }
            return root.AsPrefab();
        }

        static GameObject UnitPrefab()
        {
            // Built inactive, so its components are configured before any of them wakes.
            GameObject root = Child(null, "Unit", false);
            // This is the same layer that both base objects get below.
            root.layer = 8;
            Unit unit = root.AddComponent<Unit>();
            root.AddComponent<NavMeshAgent>();
            Sphere(root, 1f, false);
            Finder(unit, 12f);
            // The blood effect is an empty, inactive object turned into a prefab.
            unit.effectBlood = Child(null, "Blood", false).AsPrefab();
            return root.AsPrefab();
        }

        static SceneManager BuildBattle(GameManager manager, string url)
        {
            RaceData data = LoadRaces();
            GameObject shell = Child(null, "Shell");
            Add<Shell>(shell.transform, "shell");
            shell.AsPrefab();
            // Three looks for levels 1 to 3. The same list object is assigned to every race, so
            // all races show the same bases.
            List<GameObject> looks = new List<GameObject> { BaseLevel(1, shell), BaseLevel(2, shell), BaseLevel(3, shell) };
            foreach (UnitRace race in data.unitRaces)
                race.raceBace.prefabsBases = looks;
            GameObject unitPrefab = UnitPrefab();

            GameObject sceneObject = Child(null, "SceneManager", false);
            SceneManager scene = sceneObject.AddComponent<SceneManager>();
            // Left disabled. Activating sceneObject at the end does not switch the component
            // itself back on.
            scene.enabled = false;
            scene.gameManager = manager;
            scene.startGold = 100;
            scene.incom = 2f;
            // Set writes these fields by reflection because they aren't public. A misspelled name
            // throws MissingFieldException.
            Set(scene, "factorWin", 1f);
            Set(scene, "factorDef", 0.5f);
            Set(scene, "factorRewAds", 5f);
            scene.optimizersManager = Add<OptimizersManager>(null, "OptimizersManager");
            scene.directionalLight = Add<Light>(null, "DirectionalLight");
            scene.directionalShadow = scene.directionalLight.gameObject.AddComponent<NGSS_Directional>();
            // One camera slot per base, filled by index in the loop below.
            scene.cameraObjects = new GameObject[2];
            GameObject[] baseObjects = { Child(null, "Base0", false), Child(null, "Base1", false) };
            for (int i = 0; i < 2; i++)
            {
                GameObject baseObject = baseObjects[i];
                baseObject.layer = 8;
                // Base 0 stands at z -30 and base 1 at z 30, 60 units apart.
                baseObject.transform.position = new Vector3(0f, 0f, i == 0 ? -30f : 30f);
                Base curBase = baseObject.AddComponent<Base>();
                // The same object is both a Base and a building Unit, and the two are linked both
                // ways through thisBase.
                Unit building = baseObject.AddComponent<Unit>();
                Sphere(baseObject, 3f, false);
                Finder(building, 20f);
                building.unitRaces = data.unitRaces;
                building.numberTeam = i;
                building.iAmBuilding = true;
                building.thisBase = curBase;
                building.myBase = curBase;
                // Each base targets the other one: 1 - i gives 1 for base 0 and 0 for base 1.
                building.globalTarget = baseObjects[1 - i].transform;
                building.timeDead = 2f;
                building.health = 500f;
                building.enabled = false;
                curBase.thisBase = building;
                curBase.incom = 10;
                curBase.spawnUnitPoint = Child(baseObject.transform, "spawnPoint").transform;
                // The spawn point sits 8 units toward the enemy: world z -22 for base 0 and 22 for
                // base 1.
                curBase.spawnUnitPoint.localPosition = new Vector3(0f, 0f, i == 0 ? 8f : -8f);
                curBase.unitObject = unitPrefab;
                // The scene holds each base at level 1 (its income and unit cap); each battle's
                // free first upgrade builds its look.
                curBase.curLvlBase = 1;
                curBase.realLvlBase = 1;
                curBase.unitMaxCount = 10;
                curBase.aIComplexity = AIComplexity.normal;
                curBase.aIBehaviors = data.aIBehaviors;
                scene.bases.Add(curBase);

                GameObject camera = Child(null, "Camera" + i, false);
                // The camera stands 20 up and 15 behind its own base, away from the enemy. Base
                // 0's camera is at (0, 20, -45) and base 1's at (0, 20, 45), each looking at the
                // opposite base.
                camera.transform.position = baseObject.transform.position + new Vector3(0f, 20f, i == 0 ? -15f : 15f);
                camera.transform.LookAt(baseObjects[1 - i].transform);
                camera.AddComponent<Camera>();
                camera.AddComponent<CameraController>();
                camera.AddComponent<AmbienceManager>();
                scene.cameraObjects[i] = camera;
            }
            // The bases wake only now, after both are fully set and each already refers to the
            // other.
            baseObjects[0].SetActive(true);
            baseObjects[1].SetActive(true);
            sceneObject.SetActive(true);
            return scene;
        }

        static void BuildRenderObject()
        {
            // Built inactive and shown only after the rotator, the dummy and the render texture
            // are in place.
            GameObject render = Child(null, "RenderObject", false);
            UIRotateRenderObject rotate = render.AddComponent<UIRotateRenderObject>();
            rotate.enabled = false;
            rotate.freeSpeedRotation = 30f;
            // The dummy unit is an inactive, disabled child. It carries its own race list from a
            // fresh LoadRaces call.
            rotate.unitDummy = Add<Unit>(render.transform, "unitDummy", false);
            rotate.unitDummy.enabled = false;
            rotate.unitDummy.unitRaces = LoadRaces().unitRaces;
            // A 256 by 256 texture with a 16-bit depth buffer.
            render.AddComponent<UIUpdateRenderTexture>().renderTexture = new RenderTexture(256, 256, 16);
            render.SetActive(true);
        }
    }
}
