/*
 * Copies one mesh's data into an existing mesh, giving the target its own cloned arrays.
 */
using UnityEngine;

public static class MeshExtension {
  /// <summary>
  /// meshコピー
  /// </summary>
  public static void Copy( this Mesh instance, Mesh mesh ) {
    instance.Clear();
    instance.name = mesh.name;
    instance.vertices = mesh.vertices.Clone() as Vector3[];
    instance.normals = mesh.normals.Clone() as Vector3[];
    instance.tangents = mesh.tangents.Clone() as Vector4[];
    instance.uv = mesh.uv.Clone() as Vector2[];
    instance.uv2 = mesh.uv2.Clone() as Vector2[];
    instance.colors = mesh.colors.Clone() as Color[];
    // The submesh count is set before the loop so that each SetTriangles index exists, and the
    // triangles follow the vertices they reference.
    instance.subMeshCount = mesh.subMeshCount;
    for ( int i = 0; i < mesh.subMeshCount; ++i )
      instance.SetTriangles( mesh.GetTriangles( i ), i );
    instance.boneWeights = mesh.boneWeights.Clone() as BoneWeight[];
    instance.bindposes = mesh.bindposes.Clone() as Matrix4x4[];
  }
}
