/*
 * One ground surface: its physics material, tire mark and particle renderers, grip, drag and a
 * hard or soft type.
 */
using System;
using UnityEngine;

namespace EVP
{
	[Serializable]
	public class GroundMaterial
	{
		public enum SurfaceType
		{
			Hard,
			Soft
		}

		public PhysicMaterial physicMaterial;
        public TireMarksRenderer marksRenderer;
        public TireParticleEmitter particleEmitter;

		public GroundMaterial.SurfaceType surfaceType;
		public float grip = 1;
		public float drag = 0.1f;
	}
}
