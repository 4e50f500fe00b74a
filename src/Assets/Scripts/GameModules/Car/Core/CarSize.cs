/*
 * Car dimensions in inches with getters in meters: c is the CG's x offset, b the width minus that
 * offset, L the wheelbase and h the CG height.
 */
using System;

using UnityEngine;

[Serializable]
public class CarSize
{

	public float widthInInch = 70.1f;
	public float heightInInch = 54.7f;
	public CenterOfGravity CG;
	public float wheelbase = 60f;

	public float c {
		get {
			return Calculator.InchToMeter (widthInInch - (widthInInch - CG.xInInch));
		}
	}

	public float b {
		get {
			return Calculator.InchToMeter (widthInInch - CG.xInInch);
		}
	}

	public float L {
		get {
			return Calculator.InchToMeter (wheelbase);
		}
	}

	public float h {
		get {
			return Calculator.InchToMeter (CG.yInInch);
		}
	}
}
