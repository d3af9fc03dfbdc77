// The camera over the rooms, part of "Gameplay": the main camera with the Cinemachine brain and the game's
// camera manager, which cuts on teleports and holds the camera-blend block while a blend runs.
using Cinemachine;
using LordAmbermaze.Camera;
using UnityEngine;

public static class CameraScene
{
    public static void Build()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.AddComponent<Camera>();
        camera.AddComponent<CinemachineBrain>();
        camera.AddComponent<CameraManager>();
    }
}
