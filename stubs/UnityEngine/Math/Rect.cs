// Stand-in for UnityEngine's Rect (engine stand-in, real math).

namespace UnityEngine
{
	public struct Rect
	{
		float m_X, m_Y, m_Width, m_Height;

		public Rect(float left, float top, float width, float height) { m_X = left; m_Y = top; m_Width = width; m_Height = height; }

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) { return new Rect(xmin, ymin, xmax - xmin, ymax - ymin); }

		public float x { get { return m_X; } set { m_X = value; } }
		public float y { get { return m_Y; } set { m_Y = value; } }
		public float width { get { return m_Width; } set { m_Width = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public Vector2 center
		{
			get { return new Vector2(m_X + m_Width / 2f, m_Y + m_Height / 2f); }
			set { m_X = value.x - m_Width / 2f; m_Y = value.y - m_Height / 2f; }
		}
		public float xMin { get { return m_X; } set { float o = xMax; m_X = value; m_Width = o - m_X; } }
		public float yMin { get { return m_Y; } set { float o = yMax; m_Y = value; m_Height = o - m_Y; } }
		public float xMax { get { return m_X + m_Width; } set { m_Width = value - m_X; } }
		public float yMax { get { return m_Y + m_Height; } set { m_Height = value - m_Y; } }

		public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
		public bool Contains(Vector3 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }

		public static bool operator ==(Rect a, Rect b) { return a.m_X == b.m_X && a.m_Y == b.m_Y && a.m_Width == b.m_Width && a.m_Height == b.m_Height; }
		public static bool operator !=(Rect a, Rect b) { return !(a == b); }
		/// <summary>
		/// This uses == on the floats, so a Rect with a NaN field is not equal to itself here,
		/// while Unity's Equals uses float.Equals, which treats NaN as equal.
		/// </summary>
		public override bool Equals(object o) { return o is Rect r && this == r; }
		public override int GetHashCode() { return m_X.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_Y.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1); }
		public override string ToString()
		{
			return "(x:" + Mathf.Fmt(m_X, "F2") + ", y:" + Mathf.Fmt(m_Y, "F2") + ", width:" + Mathf.Fmt(m_Width, "F2") + ", height:" + Mathf.Fmt(m_Height, "F2") + ")";
		}
	}
}
