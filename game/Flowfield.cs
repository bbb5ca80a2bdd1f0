/*
 * Simulates 2D fluid velocity and density on a W by H grid laid over this object's local x-z
 * square, and writes the result into TexFlow for the water material. Each cell's input pixel
 * drives the solver: a blue value below OUT marks fluid, with SOURCE cells holding a fixed
 * velocity in red and green, and OUT or above marks a wall that RefreshInputVH re-encodes with
 * bits for its fluid neighbours. CalculateFlowStep pulls sources from preFlowfield, runs vel_step
 * and then dens_step, and packs u, v and density into the texture. The stages share the u, v and
 * dens arrays and their _prev partners, swapping them between passes, while set_bnd refills wall
 * cells after every pass.
 */
using UnityEngine;
using System.Collections;

public partial class Flowfield : MonoBehaviour
{
	//Input texture is RGB - no opacity	
	public const int FREE = 0;
	public const int SOURCE = 50;
	public const int OUT = 100;
	public const int BLOCKER = 240;

	//VH modes
	private const int HL = 1;
	private const int HR = 2;
	private const int VT = 4;
	private const int VB = 8;

	//Input Texture
	public Texture2D TexInput;
	private Color32[] input;

	public Flowfield preFlowfield;
	public MeshRenderer water;

	//Calculation
	private Color[] output;

	public Texture2D TexFlow;

	private float[] u;
	private float[] v;
	private float[] u_prev;
	private float[] v_prev;
	private float[] dens;
	private float[] dens_prev;
	private float xx, yy, zz;

	/// <summary>
	/// Chooses which neighbour values set_bnd negates at BLOCKER walls; COPY negates none.
	/// </summary>
	private enum BoundaryMode
	{
		COPY,
		INVERT_V,
		INVERT_H
	}

	public float visc = 0.00005f;
	public float dt = 0.1f;
	public float diff = 0.0001f;
	/// <summary>
	/// Scales both the diffusion weight and the advection distance.
	/// </summary>
	public float S = 1f;

	public int W = 64;
	public int H = 64;
	private int WH;
	private int ArrPos;

	public bool showDebug;
	private Color[] debug;
	private Texture2D TexDebug1;
	private Texture2D TexDebug2;
	public MeshRenderer debug1;
	public MeshRenderer debug2;
	public MeshRenderer inputdebug;
	public MeshRenderer flowdebug;

	public bool live;

	string txt = string.Empty;

	/// <summary>
	/// Puts d in red, v in green and -v in blue, so in the RGB texture positive values show as
	/// green and negative ones as blue.
	/// </summary>
	private void DebugTex(Texture2D tex, float[] d, float[] v)
	{
		for (int i = 0; i < W; i++)
			for (int j = 0; j < H; j++)
			{
				ArrPos = IX(i, j);
				debug[ArrPos] = new Color(d[ArrPos], v[ArrPos], -v[ArrPos]);
			}

		tex.SetPixels(debug);
		tex.Apply();
	}

	void InitDebug()
	{
		debug = new Color[WH];

		TexDebug1 = new Texture2D(W, H, TextureFormat.RGB24, false, true);
		TexDebug2 = new Texture2D(W, H, TextureFormat.RGB24, false, true);

		debug1.material.mainTexture = TexDebug1;
		debug2.material.mainTexture = TexDebug2;
	}

	/// <summary>
	/// Both axes are reversed: with W = 64, local x -0.5 gives i = 63, and local x 0.49 gives
	/// (int)63.36 = 63, so i = 0.
	/// </summary>
	void ToIJ(Vector3 worldPos, out int i, out int j)
	{
		//to Localspace
		var localPos = transform.InverseTransformPoint(worldPos);

		//To IJ space
		i = W - 1 - (int)((localPos.x + 0.5f) * W);
		j = H - 1 - (int)((localPos.z + 0.5f) * H);
	}

	/// <summary>
	/// Inverse of ToIJ at cell centres: with W = 64, i = 0 gives local x (64 - 0.5) / 64 - 0.5 =
	/// 0.4921875; local y is always 0.
	/// </summary>
	void ToWorldpos(int i, int j, out Vector3 worldPos)
	{
		//To local space
		var localPos = new Vector3((W - i - 0.5f) / W - 0.5f, 0, (H - j - 0.5f) / H - 0.5f);

		//To World
		worldPos = transform.TransformPoint(localPos);
	}

	/// <summary>
	/// Returns the cell's velocity in this grid's local axes; outside the grid it returns false and
	/// leaves both outputs at zero.
	/// </summary>
	public bool GetFlowUV(Vector3 worldPos, out float u_, out float v_)
	{
		u_ = 0;
		v_ = 0;

		int i, j;

		ToIJ(worldPos, out i, out j);

		if (InBounds(i, j))
		{
			u_ = u[IX(i, j)];
			v_ = v[IX(i, j)];

			return true;
		}

		return false;
	}

	/// <summary>
	/// Writes a raw pixel; a wall written here gets its neighbour bits only when RefreshInputVH
	/// runs afterwards.
	/// </summary>
	public void SetInput(int i, int j, Color32 inp)
	{
		input[IX(i, j)] = inp;
	}

	/// <summary>
	/// Row-major index with i as the column: for W = 64, IX(3, 2) = 131.
	/// </summary>
	int IX(int i, int j)
	{
		return i + W * j;
	}

	bool InBounds(int i, int j)
	{
		return i >= 0 && i < W && j >= 0 && j < H;
	}

	/// <summary>
	/// Every buffer is sized here from W and H, and IX relies on them, so they must stay fixed
	/// afterwards; an input texture of another size is replaced by a blank one so input always has
	/// WH entries.
	/// </summary>
	void Awake()
	{
		WH = W * H;

		output = new Color[WH];

		u = new float[WH];
		v = new float[WH];
		u_prev = new float[WH];
		v_prev = new float[WH];
		dens = new float[WH];
		dens_prev = new float[WH];

		TexFlow = new Texture2D(W, H, TextureFormat.RGB24, false, true);
		TexFlow.anisoLevel = 4;
		TexFlow.filterMode = FilterMode.Trilinear;

		//Create if none or wrong size
		if (TexInput == null || TexInput.width != W || TexInput.height != H)
		{
			TexInput = new Texture2D(W, H, TextureFormat.RGB24, false, true);
		}

		//Fill new canvas from input
		input = TexInput.GetPixels32();

		Debug.Log("Input: " + TexInput.width + " x " + TexInput.height + " = " + input.Length + " = " + WH);

		RefreshInputVH();

		// dens_prev's 0.1 is added once, scaled by dt, in the first dens_step, before
		// CalculateFlowStep zeroes it.
		for (int i = 0; i < WH; i++)
		{
			dens_prev[i] = 0.1f;
			dens[i] = 0.1f;
		}

		//Water shader set flowmap texture
		water.material.SetTexture("_FlowMap", TexFlow);

		// This call, the lines after it and the SetTexture call above use water, debug1, debug2,
		// flowdebug and inputdebug, so all five need to be assigned.
		InitDebug();

		//Assign debug materials
		flowdebug.material.mainTexture = TexFlow;
		inputdebug.material.mainTexture = TexInput;
	}

	void Start()
	{
	}

	//Set internal VH
	public void RefreshInputVH()
	{
		// Each wall's blue is first reset to OUT or BLOCKER and then gains a bit for each in-grid
		// neighbour below OUT, so rerunning recomputes the bits instead of adding them again.
		// Example: a blocker with fluid at i-1 and j-1 becomes 240 + 1 + 4 = 245. Rewritten walls
		// stay at or above OUT, so the loop order doesn't change which neighbours count as fluid.
		for (int i = 0; i < W; i++)
			for (int j = 0; j < H; j++)
			{
				ArrPos = IX(i, j);
				Color32 c = input[ArrPos];

				//Blue only
				if (c.b >= OUT)
				{
					//Blue is going to be reused as bits for VH
					if (c.b >= BLOCKER)
					{
						c.b = BLOCKER;
					}
					else
					{
						c.b = OUT;
					}

					c.r = 128;
					c.g = 128;
					
					if (InBounds(i - 1, j) && input[IX(i - 1, j)].b < OUT) c.b += HL;
					if (InBounds(i + 1, j) && input[IX(i + 1, j)].b < OUT) c.b += HR;
					if (InBounds(i, j - 1) && input[IX(i, j - 1)].b < OUT) c.b += VT;
					if (InBounds(i, j + 1) && input[IX(i, j + 1)].b < OUT) c.b += VB;
					
				}




				input[ArrPos] = c;
			}

		TexInput.SetPixels32(input);
		TexInput.Apply();

	}

	public void CalculateStableFlow()
	{
		// Ignored while live; otherwise any earlier run is cancelled before a new one starts.
		if (live) return;

		StopAllCoroutines();
		StartCoroutine(Co_CalculateStableFlow());
	}

	IEnumerator Co_CalculateStableFlow()
	{
		// All 20 steps run before the first yield, so the whole batch finishes inside the
		// StartCoroutine call.
		for (int i = 0; i < 20; i++)
		{
			CalculateFlowStep();
		}

		yield break;
	}

	void Update()
	{
		if (live)
		{
			CalculateFlowStep();
		}
	}

	public void CalculateFlowStep()
	{
		get_inputspeed();
		vel_step(u, v, u_prev, v_prev, visc, dt);
		dens_step(dens, dens_prev, u, v, diff, dt);

		
		//To Gradient & 
		for (int i = 0; i < W; i++)
			for (int j = 0; j < H; j++)
			{
				ArrPos = IX(i, j);
				// Velocity in [-1, 1] is packed into [0, 1], so zero becomes 0.5; density goes to
				// blue.
				output[ArrPos] = new Color(u[ArrPos] * 0.5f + 0.5f, v[ArrPos] * 0.5f + 0.5f, dens[ArrPos]);
				// The _prev arrays are cleared so their sources are not added again on the next
				// step.
				dens_prev[ArrPos] = 0;
				u_prev[ArrPos] = 0;
				v_prev[ArrPos] = 0;
			}

		TexFlow.SetPixels(output);
		TexFlow.Apply();
		// The first step uses the inspector dt; each later step uses the last frame's
		// Time.deltaTime.
		dt = Time.deltaTime;
	}

	void OnGUI()
	{
		if (!showDebug) return;

		// Reads cell (32, 32), so W and H must both exceed 32.
		GUILayout.Label("inp: " + input[IX(32, 32)] + " u: " + u[IX(32, 32)] + " v: " + v[IX(32, 32)]);
		GUILayout.Label("U " + txt);
	}

	/// <summary>
	/// Draws a sphere at every cell centre, blue unless preFlowfield.GetFlow returns true, in which
	/// case its x and z are mapped from [-1, 1] into red and green.
	/// </summary>
	void OnDrawGizmos()
	{
		if(!showDebug) return;
		if (preFlowfield == null) return;

		Gizmos.color = Color.yellow;
		
		for (int i = 0; i < W; i++)
		{
			for (int j = 0; j < H; j++)
			{
				Vector3 wpos;

				ToWorldpos(i, j, out wpos);

				Gizmos.color = Color.blue;

				Vector3 uv;
				if (preFlowfield.GetFlow(wpos, out uv))
				{
					float r = uv.x;
					float g = uv.z;

					Gizmos.color = new Color((r + 1) / 2, (g + 1) / 2, 0);
				}

				Gizmos.DrawSphere(wpos, 0.4f);
			}
		}

	}

	void get_inputspeed()
	{
		// Every fluid cell whose centre falls inside preFlowfield's grid takes that field's
		// velocity, turned to world axes here and to this field's local axes in
		// SetWorldspaceVelocity, which also marks the cell SOURCE, so it stays a source on later
		// steps.
		if (preFlowfield == null) return;


		for (int i = 0; i < W; i++)
		{
			for (int j = 0; j < H; j++)
			{
				ArrPos = IX(i, j);
				Color32 c = input[ArrPos];

				if (c.b < OUT)
				{
					//Local to world position
					Vector3 wpos;
					ToWorldpos(i, j, out wpos);

					float u, v;

					//Get the velocity from flowfield at that world position
					if (preFlowfield.GetFlowUV(wpos, out u, out v))
					{
						//To worldspace
						Vector3 vel = preFlowfield.transform.TransformDirection(new Vector3(u, 0, v));

						SetWorldspaceVelocity(i, j, vel);
					}
				}
			}
		}
	}

	/// <summary>
	/// Encodes local x and z as value / 2 * 256 + 128, clamped to a byte: 0.5 becomes 192 and
	/// decodes back to 0.5 in set_inputspeed, while 1.0 clamps to 255 and decodes to about 0.99.
	/// </summary>
	public void SetWorldspaceVelocity(int i, int j, Vector3 vel)
	{
		vel = transform.InverseTransformDirection(vel);

		//Convert to 2d format
		Color32 c;
		c = new Color32();
		c.r = (byte)Mathf.Clamp((vel.x / 2 * 256f + 128f), 0, 255);
		c.g = (byte)Mathf.Clamp((vel.z / 2 * 256f + 128f), 0, 255);
		c.b = SOURCE;

		input[IX(i, j)] = c;
	}

	/// <summary>
	/// Overwrites only SOURCE cells in the given arrays, pinning them to their encoded velocity;
	/// vel_step calls it at its start, before advection and at its end.
	/// </summary>
	void set_inputspeed(float[] u, float[] v)
	{
		for (int i = 0; i < W; i++)
		{
			for (int j = 0; j < H; j++)
			{
				ArrPos = IX(i, j);
				Color32 c = input[ArrPos];

				//No conversion, only extract
				if (c.b == SOURCE)
				{
					u[ArrPos] = (c.r - 128) / 256f * 2;
					v[ArrPos] = (c.g - 128) / 256f * 2;

				}
			}
		}
	}

	void add_source(float[] x, float[] s, float dt)
	{

		// Adds s times dt to every cell, walls and borders included.
		for (int i = 0; i < WH; i++)
			x[i] += s[i] * dt;
	}

	/// <summary>
	/// SWAP exchanges only these parameters, so the stages alternate between the two arrays each
	/// component was given; tracing the swaps, the final velocity lands in the arrays passed as u
	/// and v, while u0 and v0 keep intermediate values.
	/// </summary>
	void vel_step
	(float[] u, float[] v, float[] u0, float[] v0,
		float visc, float dt)
	{
		set_inputspeed(u0, v0);
		set_inputspeed(u, v);

		add_source(u, u0, dt); SWAP(ref u0, ref u);
		add_source(v, v0, dt); SWAP(ref v0, ref v);

		diffuse(BoundaryMode.INVERT_V, u, u0, visc, dt); SWAP(ref u0, ref u);
		diffuse(BoundaryMode.INVERT_H, v, v0, visc, dt); SWAP(ref v0, ref v);

		// project also overwrites the arrays passed as its p and div arguments with working
		// values.
		project(u0, v0, u, v);

		set_inputspeed(u0, v0);
		set_inputspeed(u, v);

		advect(BoundaryMode.INVERT_V, u, u0, u0, v0, dt); SWAP(ref u0, ref u);
		advect(BoundaryMode.INVERT_H, v, v0, u, v0, dt); SWAP(ref v0, ref v);	// u holds the velocity from before advection

		project(u0, v0, u, v);

		SWAP(ref u0, ref u);
		SWAP(ref v0, ref v);

		set_inputspeed(u0, v0);
		set_inputspeed(u, v);
	}

	/// <summary>
	/// With the same swap pattern, the result of the three stages ends in the array passed as x.
	/// </summary>
	void dens_step
	(float[] x, float[] x0, float[] u, float[] v,
		float diff, float dt)
	{
		add_source(x, x0, dt); SWAP(ref x0, ref x);

		diffuse(BoundaryMode.COPY, x, x0, diff, dt); SWAP(ref x0, ref x);
		advect(BoundaryMode.COPY, x, x0, u, v, dt);
	}

	//Diffuse, step 1
	void diffuse(BoundaryMode b, float[] x, float[] x0, float diff, float dt)
	{
		int i, j, k;
		// a weights each neighbour: with dt 0.1, diff 0.0001 and S 1, a = 0.00001, so a cell stays
		// almost equal to x0. Only interior fluid cells are solved, and set_bnd refills walls
		// after each pass so the next pass reads them.
		float a = dt * diff * S * S;
		for (k = 0; k < 20; k++)
		{
			for (i = 1; i < W - 1; i++)
				for (j = 1; j < H - 1; j++)
				{
					Color32 c = input[IX(i, j)];

					if (c.b < OUT)
					{
						// Gauss-Seidel relaxation over 20 passes.
						x[IX(i, j)] = (x0[IX(i, j)] + a * (x[IX(i - 1, j)] + x[IX(i + 1, j)] + x[IX(i, j - 1)] + x[IX(i, j + 1)])) / (1 + 4 * a);
					}
				}
			set_bnd(b, x);
		}
	}

	//Advect, step 2
	void advect(BoundaryMode b, float[] d, float[] d0, float[] u, float[] v, float dt)
	{
		int i, j, i0, j0, i1, j1;
		float x, y, s0, t0, s1, t1, dt0w, dt0h;

		// Velocity is in grid widths per unit time: with dt 0.1 and W 64, dt0w is 6.4, so u = 0.5
		// at i = 10 traces back to x = 6.8, blending 0.2 of column 6 with 0.8 of column 7.
		dt0w = dt * W * S;
		dt0h = dt * H * S;

		for (i = 1; i < W - 1; i++)
		{
			for (j = 1; j < H - 1; j++)
			{
				Color32 c = input[IX(i, j)];

				if (c.b < OUT)
				{
					x = i - dt0w * u[IX(i, j)];
					y = j - dt0h * v[IX(i, j)];

					//Clamping position

					if (x < 0.5f) x = 0.5f;
					// Clamping x to [0.5, W - 1.5] keeps i1 = i0 + 1 inside the grid.
					if (x > W - 2 + 0.5f) x = W - 2 + 0.5f;
					i0 = Mathf.FloorToInt(x);
					i1 = i0 + 1;

					if (y < 0.5f) y = 0.5f;
					if (y > H - 2 + 0.5f) y = H - 2 + 0.5f;
					j0 = Mathf.FloorToInt(y);
					j1 = j0 + 1;

					s1 = x - i0;
					s0 = 1 - s1;

					t1 = y - j0;
					t0 = 1 - t1;

					d[IX(i, j)] = s0 * (t0 * d0[IX(i0, j0)] + t1 * d0[IX(i0, j1)]) + s1 * (t0 * d0[IX(i1, j0)] + t1 * d0[IX(i1, j1)]);
				}
			}
		}
		set_bnd(b, d);
	}

	//Normalize vel
	void project(float[] u, float[] v, float[] p, float[] div)
	{
		int i, j, k;
		float h;
		// For a 64 by 64 grid h is 1/64.
		h = 1f / Mathf.Sqrt(W * H);

		for (i = 1; i < W - 1; i++)
		{
			for (j = 1; j < H - 1; j++)
			{
				// div holds the scaled negative central-difference divergence and p starts at
				// zero; 20 in-place passes then solve for p, and subtracting its gradient removes
				// the divergence from u and v.
				div[IX(i, j)] = -0.5f * h * (u[IX(i + 1, j)] - u[IX(i - 1, j)] + v[IX(i, j + 1)] - v[IX(i, j - 1)]);
				p[IX(i, j)] = 0;
			}
		}
		set_bnd(BoundaryMode.COPY, div); set_bnd(BoundaryMode.COPY, p);
		for (k = 0; k < 20; k++)
		{
			for (i = 1; i < W - 1; i++)
			{
				for (j = 1; j < H - 1; j++)
				{
					p[IX(i, j)] = (div[IX(i, j)] + p[IX(i - 1, j)] + p[IX(i + 1, j)] + p[IX(i, j - 1)] + p[IX(i, j + 1)]) / 4;
				}
			}
			set_bnd(BoundaryMode.COPY, p);
		}
		for (i = 1; i < W - 1; i++)
		{
			for (j = 1; j < H - 1; j++)
			{
				u[IX(i, j)] -= 0.5f * (p[IX(i + 1, j)] - p[IX(i - 1, j)]) / h;
				v[IX(i, j)] -= 0.5f * (p[IX(i, j + 1)] - p[IX(i, j - 1)]) / h;
			}
		}

		// The sign-flipping modes let set_bnd negate neighbour values at BLOCKER walls.
		set_bnd(BoundaryMode.INVERT_V, u);
		set_bnd(BoundaryMode.INVERT_H, v);
	}

	//Boundries x items x W y items y H
	void set_bnd(BoundaryMode b, float[] x)
	{

		// Writes only wall cells: bare OUT and BLOCKER become 0, OUT plus bits takes the plain
		// average of its flagged neighbours, and BLOCKER plus bits does the same but negates i
		// neighbours under INVERT_H and j neighbours under INVERT_V. Example: 245 under INVERT_H
		// gives (x at j-1 minus x at i-1) / 2. For walls from RefreshInputVH, bits exist only for
		// in-grid neighbours and at least one is set, so indices stay valid and sum is never zero.
		for (int i = 0; i < W; i++)
			for (int j = 0; j < H; j++)
			{
				Color32 c = input[IX(i, j)];

				if (c.b >= OUT)
				{
					// Plain wall cells without neighbour bits are set to zero.
					if (c.b == BLOCKER || c.b == OUT)
					{
						x[IX(i, j)] = 0;
					}
					else if (c.b != 0 && c.b != BLOCKER && c.b != OUT)
					{
						int d = c.b;

						float invert_h = 1;
						float invert_v = 1;

						//VH bounds defined
						if (c.b > OUT && c.b < BLOCKER)
						{
							d -= OUT;
						}
						else if (c.b > BLOCKER)
						{
							d -= BLOCKER;

							if (b == BoundaryMode.INVERT_H) invert_h = -1;
							if (b == BoundaryMode.INVERT_V) invert_v = -1;
						}

						//Average bound
						int sum = 0;
						double v = 0;

						if ((d & HL) > 0)
						{
							v += x[IX(i - 1, j)] * invert_h;
							sum++;
						}

						if ((d & HR) > 0)
						{
							v += x[IX(i + 1, j)] * invert_h;
							sum++;
						}

						if ((d & VT) > 0)
						{
							v += x[IX(i, j - 1)] * invert_v;
							sum++;
						}

						if ((d & VB) > 0)
						{
							v += x[IX(i, j + 1)]*invert_v;
							sum++;
						}

						x[IX(i, j)] = (float)(v/sum);
					}
				}
			}
	}


	/// <summary>
	/// Exchanges the caller's two array variables, so the next stage reads what the previous one
	/// wrote.
	/// </summary>
	void SWAP(ref float[] x0, ref float[] x)
	{
		float[] tmp = x0;
		x0 = x;
		x = tmp;
	}
}
