using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.ActiveTiles;
using LordAmbermaze.Core;
using UnityEngine;


namespace LordAmbermaze
{
	[System.Serializable]
	public class ColorPuzzleSequence
	{
		/// <summary>
		/// Length of the random sequence generated when no custom sequence is set.
		/// </summary>
		public int colorAmount; 
		
		// задержка между показами очередной цепочки (с каждой следующей она уменьшается на delayAcceleration) в секундах
		public float delayBetweenSequence = 1;
		/// <summary>
		/// Subtracted from the delay for each next showing, down to minDelayBetweenSequence.
		/// </summary>
		public float delayAcceleration; 
		
		// минимальная задержка между показами цепочки
		public float minDelayBetweenSequence = 0.3f; 
		
		public PuzzleColor[] colorSeqeunce; 
		private PuzzleColor[] customSeqeunce;

		// customSeqeunce - для ручной установки последовательности цветов
		public ColorPuzzleSequence(int colorAmount, float delayBetweenSequence, float delayAcceleration, float minDelayBetweenSequence, PuzzleColor[] customSeqeunce = null)
		{
			this.colorAmount = colorAmount;
			this.delayBetweenSequence = delayBetweenSequence;
			this.delayAcceleration = delayAcceleration;
			this.minDelayBetweenSequence = minDelayBetweenSequence;
			this.customSeqeunce = customSeqeunce;
		}

		public void RefreshSequence()
		{
			// A custom sequence is used as given and ignores colorAmount; otherwise a new random
			// one of colorAmount colors is made on each refresh.
			colorSeqeunce = customSeqeunce == null ? Utils.GetRandomEnumSequence<PuzzleColor>(colorAmount).ToArray() : customSeqeunce;
		}
		
	}	
}
