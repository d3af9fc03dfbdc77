using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.Player;

namespace LordAmbermaze.UI.Tutor
{
    /// <summary>
    /// Keeps the tutor heroes that are enabled in the scene.
    /// </summary>
    public class TutorConnector : Singleton<TutorConnector>
    {
        private readonly HashSet<PlayerTutorBehaviour> _behaviours = new HashSet<PlayerTutorBehaviour>();

        public void AddBehaviour(PlayerTutorBehaviour behaviour)
        {
            _behaviours.Add(behaviour);
        }

        public void RemoveBehaviour(PlayerTutorBehaviour behaviour)
        {
            _behaviours.Remove(behaviour);
        }
    }
}
