/*
 * Lazily builds a material from the shader property and caches the camera on the same object. blit
 * draws source into destination through that material. OnDisable destroys the material, and the
 * next access rebuilds it.
 */
namespace BrateLor.Shaders.ImageEffects
{
	using UnityEngine;

	[System.Serializable]
	[ExecuteInEditMode]
	public class IEBase : MonoBehaviour
	{
		Material _material = null;
		Camera _camera = null;

		protected Material material
		{
			get
			{
				// The material is built from shader on first use, so shader must already be set by
				// then.
				if (!_material)
				{
					_material = new Material(shader);
					_material.hideFlags = HideFlags.HideAndDontSave;
				}

				return _material;
			}
		}

		protected Shader shader { get; set; }

		protected Camera camera
		{
			get
			{
				if (!_camera)
				{
					_camera = GetComponent<Camera>();
				}											 

				return _camera;
			}
		}
		
		void Awake() { }

		void Start() { }
		void Update() { }

		void OnRenderImage(RenderTexture source, RenderTexture destination) { }

		protected void blit(RenderTexture source, RenderTexture destination) { Graphics.Blit(source, destination, material); }

		void OnDisable()
		{
			if (_material) DestroyImmediate(_material);
		}
	}
}
