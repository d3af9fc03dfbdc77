/*
 * Singleton<LevelMusic> subclass that adds no members of its own.
 */
using WELSANIA.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
public class LevelMusic: Singleton<LevelMusic>
{
	

}
