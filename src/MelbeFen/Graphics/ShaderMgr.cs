/*
 * Maps each shader type to a shader name by its position in the enum and looks the shader up only
 * once, on first request, keeping the result in a cache.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Graphics
{
	/// <summary>
	/// シェーダー管理
	/// </summary>
	public static class ShaderMgr
	{
		public enum ShaderTypeId
		{
			cNormal,
			Default,
			AlphaMax,
			Add,	// 加算
		}

		/// <summary>
		/// The order must match the enum, because the enum value is used as the index.
		/// </summary>
		private static readonly string[] cShaderName = { "MelbeFen/Normal", "MelbeFen/Default", "MelbeFen/AlphaMax", "MelbeFen/Add" };

		private static Dictionary<ShaderTypeId, Shader> sCache = new Dictionary<ShaderTypeId, Shader>();

		public static Shader GetShader(ShaderTypeId type)
		{
			Shader shader;
			if (!sCache.TryGetValue(type, out shader))
			{
				shader = Shader.Find(cShaderName[(int)type]);
				// A null result from Shader.Find is also cached, so a missing shader is not
				// searched for again.
				sCache[type] = shader;
			}
			return shader;
		}
	}
}
