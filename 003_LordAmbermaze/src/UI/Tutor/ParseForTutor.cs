/*
 * Serializable data for a tutorial sequence: a part has a label object, an index, ordered steps
 * and a reset time, and each step has an action and a wait.
 */
using System;
using WELSANIA.Menu;
using LordAmbermaze.UI;
using UnityEngine;

namespace LordAmbermaze.UI.Tutor
{
    [Serializable]
    public class TutorStep
    {
        public ETutorAction TutorAction;
        public float WaitForNextAction = -1;
    }

    [Serializable]
    public class TutorPart
    {
        public GameObject labelObj;
        public int Idx;
        public TutorStep[] Steps;
        public float TimeBeforeReset;
    }
    
}
