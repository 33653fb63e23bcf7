/*
 * Queues debug lines and filled quads from static drawing calls and renders them with
 * immediate-mode GL in RenderLines; it also keeps an optional GC memory readout and a frame-rate
 * graph. The drawing overloads all end in DrawLine, DrawRay or DrawSolidRectangle. These append to
 * static lists only while the instance registered in Awake exists and is enabled. RenderLines
 * draws each queued shape, maps world points into the 0..1 orthographic space of the main camera,
 * and counts down each shape's duration, dropping expired ones. A shape queued with duration 0 is
 * therefore drawn by a single RenderLines call. Update refreshes the cached camera corners used by
 * IsWithinCameraBounds and CameraToWorld, samples memory for the GC bar and records frame times
 * for the graph.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class DebugLines : MonoBehaviour
{
	/// <summary>
	/// Lower-left corner of the frame-time graph in 0..1 screen space. RenderLines sets it before
	/// any GLGraphLine call.
	/// </summary>
	private static Vector3 s_graphMin;

	/// <summary>
	/// Width and height of the frame-time graph in 0..1 screen space; GLGraphLine scales its 0..1
	/// graph coordinates by these.
	/// </summary>
	private static Vector3 s_graphExtents;

	public static bool ShowGcBar = false;

	public static bool ShowFrameTimes = false;

	/// <summary>
	/// Static initializers run in textual order, so this is already 360 when m_frameTimes is built
	/// from it below. RenderLines also spaces graph samples 1/360 of the graph width apart.
	/// </summary>
	private static int m_frameTimeWindow = 360;

	private static List<DebugLines.LineData> m_debugLines = new List<DebugLines.LineData>();

	private static List<DebugLines.QuadData> m_debugQuads = new List<DebugLines.QuadData>();

	/// <summary>
	/// Records whether the GC bar was shown on the previous Update, so the frame it is switched on
	/// can rebase the memory range and samples.
	/// </summary>
	private static bool showGcBarLastFrame = false;

	private static CircularBuffer<float> m_frameTimes = new CircularBuffer<float>(DebugLines.m_frameTimeWindow);

	/// <summary>
	/// Created lazily on first use. HideAndDontSave keeps the material out of the hierarchy and out
	/// of saved scenes.
	/// </summary>
	private static Material LineMaterial
	{
		get
		{
			if (DebugLines.lineMaterial == null)
			{
				DebugLines.lineMaterial = new Material(ShaderCache.Acquire("Brave/DebugLines"));
				DebugLines.lineMaterial.hideFlags = HideFlags.HideAndDontSave;
				DebugLines.lineMaterial.shader.hideFlags = HideFlags.None;
			}
			return DebugLines.lineMaterial;
		}
	}

	/// <summary>
	/// Registers the static instance; until this runs, every drawing call is silently dropped. The
	/// memory range is seeded from the current used and heap sizes, with one zero placeholder
	/// sample.
	/// </summary>
	public void Awake()
	{
		DebugLines.m_instance = this;
		this.m_samples = new List<DebugLines.MemorySample>();
		this.m_samples.Add(new DebugLines.MemorySample(0U));
		this.m_cachedMemMin = Profiler.GetMonoUsedSize();
		this.m_cachedMemMax = Profiler.GetMonoHeapSize();
	}

	public void Update()
	{
		// Camera.main is looked up only while no camera is cached, so a camera replaced later is
		// not picked up until the cached one is destroyed.
		if (this.m_cachedCamera == null)
		{
			this.m_cachedCamera = Camera.main;
		}
		DebugLines.m_cachedCameraMin = this.m_cachedCamera.ViewportToWorldPoint(new Vector3(0f, 0f));
		DebugLines.m_cachedCameraMax = this.m_cachedCamera.ViewportToWorldPoint(new Vector3(1f, 1f));
		// The margin comes from the previous frame's expanded span, not the camera's, so with a
		// steady camera the span settles at twice the view. For a view 10 wide, starting from
		// zero: 10, then 15, then 17.5, approaching 20.
		Vector2 a = DebugLines.m_expandedCameraMax - DebugLines.m_expandedCameraMin;
		DebugLines.m_expandedCameraMin = DebugLines.m_cachedCameraMin - a * 0.25f;
		DebugLines.m_expandedCameraMax = DebugLines.m_cachedCameraMax + a * 0.25f;
		if (DebugLines.ShowGcBar)
		{
			// On the first frame the bar is shown, the range is reset to current used and heap
			// sizes and old samples are discarded.
			if (!DebugLines.showGcBarLastFrame)
			{
				this.m_cachedMemMin = Profiler.GetMonoUsedSize();
				this.m_cachedMemMax = Profiler.GetMonoHeapSize();
				this.m_samples.Clear();
				this.m_samples.Add(new DebugLines.MemorySample(0U));
			}
			uint monoUsedSize = Profiler.GetMonoUsedSize();
			// A drop below the last sample means used memory shrank, as after a collection. The
			// range becomes the new low and the previous peak, so the readout shows how far memory
			// has refilled. Count > 1 skips the comparison against the lone zero placeholder.
			if (this.m_samples.Count > 1 && monoUsedSize < this.m_samples[this.m_samples.Count - 1].MonoUsedSize)
			{
				this.m_cachedMemMin = monoUsedSize;
				this.m_cachedMemMax = this.m_samples[this.m_samples.Count - 1].MonoUsedSize;
				this.m_samples.Clear();
				this.m_samples.Add(new DebugLines.MemorySample(0U));
			}
			this.m_samples.Add(new DebugLines.MemorySample(monoUsedSize));
			// Walks backwards so RemoveAt does not shift unvisited entries. Each struct is copied,
			// aged and written back because the list indexer returns a copy. Samples older than 3
			// seconds are dropped.
			for (int i = this.m_samples.Count - 1; i >= 0; i--)
			{
				DebugLines.MemorySample value = this.m_samples[i];
				value.Timer += GameManager.INVARIANT_DELTA_TIME;
				this.m_samples[i] = value;
				if (this.m_samples[i].Timer > 3f)
				{
					this.m_samples.RemoveAt(i);
				}
			}
			DebugLines.showGcBarLastFrame = true;
		}
		else
		{
			DebugLines.showGcBarLastFrame = false;
		}
		if (DebugLines.ShowFrameTimes)
		{
			DebugLines.m_frameTimes.Enqueue(Time.unscaledDeltaTime);
		}
	}

	/// <summary>
	/// The first label holds right-aligned captions; the next two columns hold left-aligned values.
	/// The percentage is InverseLerp of used size between the cached min and max, clamped to 0..1.
	/// For example, a min of 20 MB, a max of 40 MB and 30 MB used shows 50.000%.
	/// </summary>
	public void OnGUI()
	{
		if (DebugLines.ShowGcBar)
		{
			GUIStyle style = GUI.skin.GetStyle("Label");
			Rect position = new Rect(-150f, 10f, 350f, (float)Screen.height * 0.8f - 10f);
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("Memory Used\n");
			stringBuilder.Append("Memory %\n");
			style.alignment = TextAnchor.LowerRight;
			GUI.Label(position, stringBuilder.ToString());
			float usedBytes = (float)Profiler.GetMonoUsedSize();
			float usedFraction = Mathf.InverseLerp((float)this.m_cachedMemMin, (float)this.m_cachedMemMax, usedBytes);
			stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat("{0:0.00}MB\n", usedBytes / 1024f / 1024f);
			stringBuilder.AppendFormat("{0:0.000}%\n", usedFraction * 100f);
			style.alignment = TextAnchor.LowerLeft;
			position.x = 210f;
			position.width = 60f;
			GUI.Label(position, stringBuilder.ToString());
			stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat("{0:0.00} MB\n", this.m_cachedMemMax / 1048576U);
			stringBuilder.AppendFormat("{0:0.000}%\n", 100);
			style.alignment = TextAnchor.LowerLeft;
			position.x = 280f;
			position.width = 250f;
			GUI.Label(position, stringBuilder.ToString());
		}
	}

	/// <summary>
	/// Queued shapes are discarded on disable, so nothing stale reappears when the component is
	/// enabled again.
	/// </summary>
	public void OnDisable()
	{
		DebugLines.m_debugLines.Clear();
		DebugLines.m_debugQuads.Clear();
	}

	/// <summary>
	/// Inclusive test against the expanded camera rectangle computed in the last Update, before any
	/// call to Update it is all zeros.
	/// </summary>
	public static bool IsWithinCameraBounds(Vector2 pos)
	{
		return (pos.x >= DebugLines.m_expandedCameraMin.x && pos.y >= DebugLines.m_expandedCameraMin.y && pos.x <= DebugLines.m_expandedCameraMax.x) && pos.y <= DebugLines.m_expandedCameraMax.y;
	}

	public static void DrawSquare(Vector2 min, Color color, float padding = 0f, float duration = 0f)
	{
		DebugLines.DrawRectangle(min.x, min.y, min.x + 1f, min.y + 1f, color, padding, duration);
	}

	public static void DrawRectangle(Vector2 min, Vector2 max, Color color, float padding = 0f, float duration = 0f)
	{
		DebugLines.DrawRectangle(min.x, min.y, max.x, max.y, color, padding, duration);
	}

	/// <summary>
	/// One is added to max so the outline encloses the max pixel itself rather than stopping at its
	/// near edge.
	/// </summary>
	public static void DrawRectangle(IntVector2 min, IntVector2 max, Color color, float padding = 0f, float duration = 0f)
	{
		DebugLines.DrawRectangle(PhysicsEngine.PixelToUnit(min), PhysicsEngine.PixelToUnit(max + IntVector2.One), color, padding, duration);
	}

	public static void DrawRectangle(Rect rect, Color color, float padding = 0f, float duration = 0f)
	{
		DebugLines.DrawRectangle(rect.xMin, rect.yMin, rect.xMax, rect.yMax, color, padding, duration);
	}

	/// <summary>
	/// Corners are queued counter-clockwise: min, lower-right, max, upper-left, as GL.QUADS draws
	/// them in order.
	/// </summary>
	public static void DrawSolidRectangle(Vector2 min, Vector2 max, Color color, float duration = 0f, bool screenSpace = false)
	{
		if (DebugLines.m_instance == null || !DebugLines.m_instance.enabled)
		{
			return;
		}
		DebugLines.m_debugQuads.Add(new DebugLines.QuadData(min, new Vector3(max.x, min.y), max, new Vector3(min.x, max.y), color, duration, screenSpace));
	}

	public static void DrawSquare(float x, float y, Color color, float padding = 0f, float duration = 0f)
	{
		DebugLines.DrawRectangle(x, y, x + 1f, y + 1f, color, padding, duration);
	}

	/// <summary>
	/// Padding insets every edge, so padding 0.1 on a unit cell draws an outline from 0.1 to 0.9 on
	/// each axis. All four lines lie at z = 0.
	/// </summary>
	public static void DrawRectangle(float minX, float minY, float maxX, float maxY, Color color, float padding = 0f, float duration = 0f)
	{
		DebugLines.DrawLine(new Vector3(minX + padding, minY + padding, 0f), new Vector3(maxX - padding, minY + padding, 0f), color, duration, false);
		DebugLines.DrawLine(new Vector3(minX + padding, maxY - padding, 0f), new Vector3(maxX - padding, maxY - padding, 0f), color, duration, false);
		DebugLines.DrawLine(new Vector3(minX + padding, minY + padding, 0f), new Vector3(minX + padding, maxY - padding, 0f), color, duration, false);
		DebugLines.DrawLine(new Vector3(maxX - padding, minY + padding, 0f), new Vector3(maxX - padding, maxY - padding, 0f), color, duration, false);
	}

	public static void DrawHash(float x, float y, Color color, int hashMarks = 9, float duration = 0f)
	{
		DebugLines.DrawHash(x, y, x + 1f, y + 1f, color, hashMarks, duration);
	}

	/// <summary>
	/// Draws the main diagonal plus hashMarks / 2 parallels on each side, spaced 1/(half+1) apart.
	/// The default 9 gives half = 4, offsets 0.2, 0.4, 0.6 and 0.8, and 9 lines in all; 8 also
	/// gives 9 lines. Offsets are world units and do not scale with the rectangle's size.
	/// </summary>
	public static void DrawHash(float minX, float minY, float maxX, float maxY, Color color, int hashMarks = 9, float duration = 0f)
	{
		int halfMarks = hashMarks / 2;
		for (int i = 1; i <= halfMarks; i++)
		{
			float offset = (float)i / (float)(halfMarks + 1);
			DebugLines.DrawLine(minX, maxY - offset, minX + offset, maxY, color, duration);
		}
		DebugLines.DrawLine(minX, minY, maxX, maxY, color, duration);
		for (int j = 1; j <= halfMarks; j++)
		{
			float offset = (float)j / (float)(halfMarks + 1);
			DebugLines.DrawLine(minX + offset, minY, maxX, maxY - offset, color, duration);
		}
	}

	public static void DrawArc(Vector2 center, float dist, float startAngle, float endAngle, Color color, float duration = 0f, float segments = 10f)
	{
		// The sweep is the end-minus-start difference passed through ClampAngle180 rather than
		// used raw.
		float sweepAngle = BraveMathCollege.ClampAngle180(endAngle - startAngle);
		DebugLines.DrawArcSweepAngle(center, dist, startAngle, sweepAngle, color, duration, segments);
	}

	public static void DrawArcSweepAngle(Vector2 center, float dist, float startAngle, float sweepAngle, Color color, float duration = 0f, float segments = 10f)
	{
		// The step uses the full float segment count, but the loop runs (int)segments times. For
		// example, 10.5 segments over 90 degrees steps about 8.57 degrees and stops near 85.7.
		float stepAngle = sweepAngle / segments;
		Vector2 start = center + BraveMathCollege.DegreesToVector(startAngle, dist);
		for (int i = 1; i <= (int)segments; i++)
		{
			Vector2 end = center + BraveMathCollege.DegreesToVector(startAngle + (float)i * stepAngle, dist);
			DebugLines.DrawLine(start, end, color, duration, false);
			start = end;
		}
	}

	public static void DrawCircle(Vector2 center, float radius, Color color, float duration = 0f)
	{
		Vector2 start = center + BraveMathCollege.DegreesToVector(0f, radius);
		// Thirty-six 10-degree chords. The last one ends at 360 degrees, the start point, which
		// closes the circle.
		for (int i = 1; i <= 36; i++)
		{
			Vector2 end = center + BraveMathCollege.DegreesToVector((float)i * 10f, radius);
			DebugLines.DrawLine(start, end, color, duration, false);
			start = end;
		}
	}

	public static void DrawInt(int num, IntVector2 tile, Color color, float duration = 0f)
	{
		DebugLines.DrawInt(num, tile.x, tile.y, color, duration);
	}

	/// <summary>
	/// Fits the number inside a unit tile with 0.2 margins top and bottom. Above 99 a red dash is
	/// drawn instead. Two digits are each 0.3 wide with a 0.1 gap, so 42 at x = 3 puts 4 over 3.15
	/// to 3.45 and 2 over 3.55 to 3.85. Negative numbers fall through to DrawSingleInt, which draws
	/// nothing for them.
	/// </summary>
	public static void DrawInt(int num, int x, int y, Color color, float duration = 0f)
	{
		if (num > 99)
		{
			DebugLines.DrawLine((float)x + 0.2f, (float)y + 0.5f, (float)x + 0.8f, (float)y + 0.5f, Color.red, duration);
			return;
		}
		if (num > 9)
		{
			DebugLines.DrawSingleInt(num / 10, (float)x + 0.5f - 0.3f - 0.05f, (float)y + 0.2f, (float)x + 0.5f - 0.05f, (float)y + 1f - 0.2f, color, duration);
			DebugLines.DrawSingleInt(num % 10, (float)x + 0.5f + 0.05f, (float)y + 0.2f, (float)x + 0.5f + 0.05f + 0.3f, (float)y + 1f - 0.2f, color, duration);
			return;
		}
		DebugLines.DrawSingleInt(num, (float)x + 0.5f - 0.15f, (float)y + 0.2f, (float)x + 0.5f + 0.15f, (float)y + 1f - 0.2f, color, duration);
	}

	/// <summary>
	/// a is the lower-left corner, b the upper-right, mid the centre. Values outside 0..9 draw
	/// nothing.
	/// </summary>
	public static void DrawSingleInt(int num, float minX, float minY, float maxX, float maxY, Color color, float duration = 0f)
	{
		Vector2 a = new Vector2(minX, minY);
		Vector2 b = new Vector2(maxX, maxY);
		Vector2 mid = (a + b) / 2f;
		// Each case draws the glyph from straight strokes between the corners and midpoints of the
		// box. The 7 uses a diagonal stem with a short crossbar spanning 40% of the box width.
		switch (num)
		{
		case 0:
			DebugLines.DrawLine(a.x, b.y, b.x, b.y, color, duration);
			DebugLines.DrawLine(b.x, b.y, b.x, a.y, color, duration);
			DebugLines.DrawLine(b.x, a.y, a.x, a.y, color, duration);
			DebugLines.DrawLine(a.x, a.y, a.x, b.y, color, duration);
			return;
		case 1:
			DebugLines.DrawLine(mid.x, minY, mid.x, maxY, color, duration);
			return;
		case 2:
			DebugLines.DrawLine(a.x, b.y, b.x, b.y, color, duration);
			DebugLines.DrawLine(a.x, mid.y, b.x, mid.y, color, duration);
			DebugLines.DrawLine(a.x, a.y, b.x, a.y, color, duration);
			DebugLines.DrawLine(b.x, b.y, b.x, mid.y, color, duration);
			DebugLines.DrawLine(a.x, mid.y, a.x, a.y, color, duration);
			return;
		case 3:
			DebugLines.DrawLine(a.x, b.y, b.x, b.y, color, duration);
			DebugLines.DrawLine(a.x, mid.y, b.x, mid.y, color, duration);
			DebugLines.DrawLine(a.x, a.y, b.x, a.y, color, duration);
			DebugLines.DrawLine(b.x, b.y, b.x, a.y, color, duration);
			return;
		case 4:
			DebugLines.DrawLine(b.x, b.y, b.x, a.y, color, duration);
			DebugLines.DrawLine(b.x, mid.y, a.x, mid.y, color, duration);
			DebugLines.DrawLine(a.x, b.y, a.x, mid.y, color, duration);
			return;
		case 5:
			DebugLines.DrawLine(a.x, b.y, b.x, b.y, color, duration);
			DebugLines.DrawLine(a.x, mid.y, b.x, mid.y, color, duration);
			DebugLines.DrawLine(a.x, a.y, b.x, a.y, color, duration);
			DebugLines.DrawLine(a.x, b.y, a.x, mid.y, color, duration);
			DebugLines.DrawLine(b.x, mid.y, b.x, a.y, color, duration);
			return;
		case 6:
			DebugLines.DrawLine(a.x, b.y, b.x, b.y, color, duration);
			DebugLines.DrawLine(a.x, mid.y, b.x, mid.y, color, duration);
			DebugLines.DrawLine(a.x, a.y, b.x, a.y, color, duration);
			DebugLines.DrawLine(a.x, a.y, a.x, b.y, color, duration);
			DebugLines.DrawLine(b.x, a.y, b.x, mid.y, color, duration);
			return;
		case 7:
		{
			float crossbarHalfWidth = (b.x - a.x) * 0.2f;
			DebugLines.DrawLine(a.x, b.y, b.x, b.y, color, duration);
			DebugLines.DrawLine(mid.x - crossbarHalfWidth, mid.y, mid.x + crossbarHalfWidth, mid.y, color, duration);
			DebugLines.DrawLine(a.x, a.y, b.x, b.y, color, duration);
			return;
		}
		case 8:
			DebugLines.DrawLine(a.x, b.y, b.x, b.y, color, duration);
			DebugLines.DrawLine(a.x, mid.y, b.x, mid.y, color, duration);
			DebugLines.DrawLine(a.x, a.y, b.x, a.y, color, duration);
			DebugLines.DrawLine(b.x, a.y, b.x, b.y, color, duration);
			DebugLines.DrawLine(a.x, a.y, a.x, b.y, color, duration);
			return;
		case 9:
			DebugLines.DrawLine(a.x, b.y, b.x, b.y, color, duration);
			DebugLines.DrawLine(a.x, mid.y, b.x, mid.y, color, duration);
			DebugLines.DrawLine(a.x, a.y, b.x, a.y, color, duration);
			DebugLines.DrawLine(a.x, mid.y, a.x, b.y, color, duration);
			DebugLines.DrawLine(b.x, a.y, b.x, b.y, color, duration);
			return;
		default:
			return;
		}
	}

	/// <summary>
	/// Each leg extends legLength from the centre, so each bar is 2 × legLength long.
	/// </summary>
	public static void DrawCrosshair(Vector2 center, float legLength, Color color, float duration = 0f)
	{
		DebugLines.DrawLine(new Vector2(center.x - legLength, center.y), new Vector2(center.x + legLength, center.y), color, duration, false);
		DebugLines.DrawLine(new Vector2(center.x, center.y - legLength), new Vector2(center.x, center.y + legLength), color, duration, false);
	}

	public static void DrawLine(float minX, float minY, float maxX, float maxY, Color color, float duration = 0f)
	{
		DebugLines.DrawLine(new Vector3(minX, minY), new Vector3(maxX, maxY), color, duration, false);
	}

	/// <summary>
	/// Points are world coordinates unless screenSpace is set, in which case they are used as-is in
	/// the 0..1 orthographic space of RenderLines.
	/// </summary>
	public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool screenSpace = false)
	{
		if (DebugLines.m_instance == null || !DebugLines.m_instance.enabled)
		{
			return;
		}
		DebugLines.m_debugLines.Add(new DebugLines.LineData(start, end, color, duration, screenSpace));
	}

	public static void DrawRay(Vector3 start, float angle, float length, Color color, float duration = 0f, bool screenSpace = false)
	{
		if (DebugLines.m_instance == null || !DebugLines.m_instance.enabled)
		{
			return;
		}
		// The angle is in degrees; the end point is start plus a vector of that length along it.
		DebugLines.m_debugLines.Add(new DebugLines.LineData(start, start + (Vector3)BraveMathCollege.DegreesToVector(angle, length), color, duration, screenSpace));
	}

	public static void RenderLines()
	{
		if (DebugLines.m_instance == null || !DebugLines.m_instance.enabled)
		{
			return;
		}
		// Nothing is pushed to GL when there are no shapes and no graph.
		if (DebugLines.m_debugLines.Count == 0 && DebugLines.m_debugQuads.Count == 0 && !DebugLines.ShowFrameTimes)
		{
			return;
		}
		// GL.LoadOrtho makes 0..1 span the screen, so world points are mapped by (p - viewMin) /
		// viewSize. With viewMin (10, 5) and size (20, 10), the point (20, 10) lands at (0.5,
		// 0.5).
		Vector3 viewMin = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f));
		Vector3 viewSize = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f)) - viewMin;
		Vector3 viewScale = new Vector3(1f / viewSize.x, 1f / viewSize.y, 0f);
		if (DebugLines.m_debugLines.Count > 0)
		{
			GL.PushMatrix();
			DebugLines.LineMaterial.SetPass(0);
			GL.LoadOrtho();
			GL.Begin(GL.LINES);
			// Iterates backwards so expired entries can be removed in place. The duration is
			// reduced only after the vertices are emitted, which guarantees one draw even at
			// duration 0. Surviving structs must be written back, since the list holds copies.
			for (int i = DebugLines.m_debugLines.Count - 1; i >= 0; i--)
			{
				DebugLines.LineData lineData = DebugLines.m_debugLines[i];
				GL.Color(lineData.Color);
				if (!lineData.ScreenSpace)
				{
					GL.Vertex(Vector3.Scale(lineData.Start - viewMin, viewScale));
					GL.Vertex(Vector3.Scale(lineData.End - viewMin, viewScale));
				}
				else
				{
					GL.Vertex(lineData.Start);
					GL.Vertex(lineData.End);
				}
				lineData.RemainingDuration -= BraveTime.DeltaTime;
				if (lineData.RemainingDuration <= 0f)
				{
					DebugLines.m_debugLines.RemoveAt(i);
				}
				else
				{
					DebugLines.m_debugLines[i] = lineData;
				}
			}
			GL.End();
			GL.PopMatrix();
		}
		if (DebugLines.m_debugQuads.Count > 0)
		{
			GL.PushMatrix();
			DebugLines.LineMaterial.SetPass(0);
			GL.LoadOrtho();
			GL.Begin(GL.QUADS);
			for (int j = DebugLines.m_debugQuads.Count - 1; j >= 0; j--)
			{
				DebugLines.QuadData quadData = DebugLines.m_debugQuads[j];
				GL.Color(quadData.Color);
				if (!quadData.ScreenSpace)
				{
					GL.Vertex(Vector3.Scale(quadData.P0 - viewMin, viewScale));
					GL.Vertex(Vector3.Scale(quadData.P1 - viewMin, viewScale));
					GL.Vertex(Vector3.Scale(quadData.P2 - viewMin, viewScale));
					GL.Vertex(Vector3.Scale(quadData.P3 - viewMin, viewScale));
				}
				else
				{
					GL.Vertex(quadData.P0);
					GL.Vertex(quadData.P1);
					GL.Vertex(quadData.P2);
					GL.Vertex(quadData.P3);
				}
				quadData.RemainingDuration -= BraveTime.DeltaTime;
				if (quadData.RemainingDuration <= 0f)
				{
					DebugLines.m_debugQuads.RemoveAt(j);
				}
				else
				{
					DebugLines.m_debugQuads[j] = quadData;
				}
			}
			GL.End();
			GL.PopMatrix();
		}
		// The graph box spans x 0.02 to 0.98 and y 0.02 to 0.17 of the screen. Height is fps / 60,
		// so 60 fps reaches the top; the grey rules sit near 20 and 40 fps, with a vertical rule
		// at mid-window. A 30 fps frame plots at y 0.5, or 0.095 of the screen. Faster frames rise
		// above the box, and a zero frame time plots as 0 rather than dividing by zero.
		if (DebugLines.ShowFrameTimes)
		{
			GL.PushMatrix();
			DebugLines.LineMaterial.SetPass(0);
			GL.LoadOrtho();
			GL.Begin(GL.LINES);
			DebugLines.s_graphMin = new Vector3(0.02f, 0.02f);
			DebugLines.s_graphExtents = new Vector3(0.96f, 0.15f);
			GL.Color(Color.grey);
			DebugLines.GLGraphBox();
			DebugLines.GLGraphLine(0f, 0.33f, 1f, 0.33f);
			DebugLines.GLGraphLine(0f, 0.66f, 1f, 0.66f);
			DebugLines.GLGraphLine(0.5f, 0f, 0.5f, 1f);
			GL.Color(Color.blue);
			float previousY = 0f;
			float sampleWidth = 1f / (float)DebugLines.m_frameTimeWindow;
			for (int k = 0; k < DebugLines.m_frameTimes.Count; k++)
			{
				float fps = (DebugLines.m_frameTimes[k] <= 0f) ? 0f : (1f / DebugLines.m_frameTimes[k]);
				float y = fps / 60f;
				if (k > 0)
				{
					DebugLines.GLGraphLine((float)(k - 1) * sampleWidth, previousY, (float)k * sampleWidth, y);
				}
				previousY = y;
			}
			GL.End();
			GL.PopMatrix();
		}
	}

	public static void Clear()
	{
		DebugLines.m_debugLines.Clear();
		DebugLines.m_debugQuads.Clear();
	}

	private static void GLGraphBox()
	{
		DebugLines.GLGraphLine(new Vector3(0f, 0f), new Vector3(1f, 0f));
		DebugLines.GLGraphLine(new Vector3(1f, 0f), new Vector3(1f, 1f));
		DebugLines.GLGraphLine(new Vector3(1f, 1f), new Vector3(0f, 1f));
		DebugLines.GLGraphLine(new Vector3(0f, 1f), new Vector3(0f, 0f));
	}

	/// <summary>
	/// Maps 0..1 graph coordinates into the box set by s_graphMin and s_graphExtents. Both
	/// overloads only emit vertices, so they must run between GL.Begin(GL.LINES) and GL.End.
	/// </summary>
	private static void GLGraphLine(Vector2 p1, Vector2 p2)
	{
		GL.Vertex(new Vector3(DebugLines.s_graphMin.x + p1.x * DebugLines.s_graphExtents.x, DebugLines.s_graphMin.y + p1.y * DebugLines.s_graphExtents.y));
		GL.Vertex(new Vector3(DebugLines.s_graphMin.x + p2.x * DebugLines.s_graphExtents.x, DebugLines.s_graphMin.y + p2.y * DebugLines.s_graphExtents.y));
	}

	private static void GLGraphLine(float x1, float y1, float x2, float y2)
	{
		GL.Vertex(new Vector3(DebugLines.s_graphMin.x + x1 * DebugLines.s_graphExtents.x, DebugLines.s_graphMin.y + y1 * DebugLines.s_graphExtents.y));
		GL.Vertex(new Vector3(DebugLines.s_graphMin.x + x2 * DebugLines.s_graphExtents.x, DebugLines.s_graphMin.y + y2 * DebugLines.s_graphExtents.y));
	}

	public static Vector2 CameraToWorld(float x, float y)
	{
		// Turns a 0..1 viewport fraction into world space using the corners cached in the last
		// Update; Mathf.Lerp clamps inputs outside 0..1.
		return new Vector2(Mathf.Lerp(DebugLines.m_cachedCameraMin.x, DebugLines.m_cachedCameraMax.x, x), Mathf.Lerp(DebugLines.m_cachedCameraMin.y, DebugLines.m_cachedCameraMax.y, y));
	}

	public static Vector2 CameraToWorld(Vector2 point)
	{
		return new Vector2(Mathf.Lerp(DebugLines.m_cachedCameraMin.x, DebugLines.m_cachedCameraMax.x, point.x), Mathf.Lerp(DebugLines.m_cachedCameraMin.y, DebugLines.m_cachedCameraMax.y, point.y));
	}

	/// <summary>
	/// Set by Awake; every drawing call and RenderLines checks it and its enabled flag before doing
	/// anything.
	/// </summary>
	private static DebugLines m_instance;

	private Camera m_cachedCamera;

	private static Vector2 m_cachedCameraMin;

	private static Vector2 m_cachedCameraMax;

	/// <summary>
	/// Camera rectangle widened by the feedback margin in Update, used only by
	/// IsWithinCameraBounds.
	/// </summary>
	private static Vector2 m_expandedCameraMin;

	private static Vector2 m_expandedCameraMax;

	private static Material lineMaterial;

	/// <summary>
	/// Range the GC readout's percentage is measured against, rebased when the bar is switched on
	/// and after each drop in used memory.
	/// </summary>
	private uint m_cachedMemMin;

	private uint m_cachedMemMax;

	/// <summary>
	/// Recent used-memory readings, each aged in Update and dropped after 3 seconds.
	/// </summary>
	private List<DebugLines.MemorySample> m_samples;

	/// <summary>
	/// Filled quad waiting in the queue. RemainingDuration counts down in RenderLines, and
	/// ScreenSpace skips the world-to-screen mapping.
	/// </summary>
	private struct QuadData
	{
		public QuadData(Vector3 i0, Vector3 i1, Vector3 i2, Vector3 i3, Color c, float duration, bool screenSpace)
		{
			this.P0 = i0;
			this.P1 = i1;
			this.P2 = i2;
			this.P3 = i3;
			this.Color = c;
			this.RemainingDuration = duration;
			this.ScreenSpace = screenSpace;
		}

		public Vector3 P0;

		public Vector3 P1;

		public Vector3 P2;

		public Vector3 P3;

		public Color Color;

		public float RemainingDuration;

		public bool ScreenSpace;
	}

	/// <summary>
	/// Queued line with the same countdown and ScreenSpace rules as QuadData.
	/// </summary>
	private struct LineData
	{
		public LineData(Vector3 start, Vector3 end, Color color, float duration, bool screenSpace)
		{
			this.Start = start;
			this.End = end;
			this.Color = color;
			this.RemainingDuration = duration;
			this.ScreenSpace = screenSpace;
		}

		public Vector3 Start;

		public Vector3 End;

		public Color Color;

		public float RemainingDuration;

		public bool ScreenSpace;
	}

	private struct MemorySample
	{
		public MemorySample(uint monoUsedSize)
		{
			this.MonoUsedSize = monoUsedSize;
			this.Timer = 0f;
		}

		public uint MonoUsedSize;

		public float Timer;
	}
}
