/*
 * Serializable record grouping a ClickHex reference, a flag and a sprite renderer.
 */
using UnityEngine;

[System.Serializable]
		public class HexInfo {
				public ClickHex scrHex;		
				public bool close;
				/// <summary>
				/// Still serialized by Unity, only hidden from the Inspector.
				/// </summary>
				[HideInInspector]
				public SpriteRenderer spriteHex;
		}
