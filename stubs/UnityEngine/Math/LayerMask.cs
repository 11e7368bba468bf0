// Stand-in for UnityEngine's LayerMask with the project's layer-name table (engine stand-in).
namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers, plus the user layers the code asks for by name
		static readonly string[] s_Names = new string[32];
		static LayerMask()
		{
			s_Names[0] = "Default";
			s_Names[1] = "TransparentFX";
			s_Names[2] = "Ignore Raycast";
			s_Names[4] = "Water";
			s_Names[20] = "GUI_UnlockPopUp";
		}

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask m) { return m.m_Mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { m_Mask = i }; }

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < 32; i++) if (s_Names[i] != null && s_Names[i] == layerName) return i;
			return -1;
		}
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 && s_Names[layer] != null ? s_Names[layer] : ""; }
	}
}
