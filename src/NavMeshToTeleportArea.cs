/*
 * At Start, turns the baked navigation mesh into a runtime Mesh and gives it to this object's
 * filter and collider, so the object's render and collision shape follow the walkable area.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Valve.VR.InteractionSystem;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshCollider))]
[RequireComponent(typeof(TeleportArea))]
public class NavMeshToTeleportArea : MonoBehaviour
{
    private MeshFilter mFilter;
    private MeshCollider mCollider;
    private Mesh targetMesh;

    public Vector2 uvScale = Vector2.one;

    public void Awake()
    {
        // Cached in Awake so both are ready when Start builds the mesh.
        mFilter = GetComponent<MeshFilter>();
        mCollider = GetComponent<MeshCollider>();
    }

    public void Start()
    {
        NavMeshTriangulation triangulation = NavMesh.CalculateTriangulation();
        targetMesh = new Mesh();
        targetMesh.vertices = triangulation.vertices;
        targetMesh.triangles = triangulation.indices;

        List<Vector2> uvs = new List<Vector2>(triangulation.vertices.Length);
        for (int i = 0; i < triangulation.vertices.Length; i++)
        {
            // Planar UVs from world x and z: uvScale (0.5, 0.5) maps a vertex at x 4, z 2 to (2,
            // 1).
            uvs.Add(new Vector2(triangulation.vertices[i].x * uvScale.x, triangulation.vertices[i].z * uvScale.y));
        }
        targetMesh.uv = uvs.ToArray();

        targetMesh.RecalculateBounds();
        targetMesh.RecalculateNormals();
        targetMesh.RecalculateTangents();

        // false keeps the mesh readable on the CPU after upload.
        targetMesh.UploadMeshData(false);
        mFilter.mesh = targetMesh;
        mCollider.sharedMesh = targetMesh;
    }

    public void OnDestroy()
    {
        // A mesh made with new Mesh is not freed with the GameObject, so it is destroyed here.
        Destroy(targetMesh);
        targetMesh = null;
    }
}
