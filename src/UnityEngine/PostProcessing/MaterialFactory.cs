/*
 * Caches one material per shader name, creating it on first request and destroying all of them
 * together in Dispose.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.PostProcessing
{
    public sealed class MaterialFactory: IDisposable
    {
        Dictionary<string, Material> m_Materials;

        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        /// <summary>
        /// Throws ArgumentException when Shader.Find returns null. The material is named from the
        /// text after the last slash, e.g. "Hidden/Post FX/Bloom" gives "PostFX - Bloom", and
        /// DontSave keeps it out of saved scenes.
        /// </summary>
        public Material Get(string shaderName)
        {
            Material material;

            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);

                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };
                
                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        /// <summary>
        /// Destroys every cached material and empties the cache, so a later Get creates a new
        /// material.
        /// </summary>
        public void Dispose()
        {
            foreach (var mat in m_Materials.Values)
                GraphicsUtils.Destroy(mat);

            m_Materials.Clear();
        }
    }
}
