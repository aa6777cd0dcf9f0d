using System;
using System.Collections.Generic;
using System.Linq;
using TELSAZO.Grade.Language;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;

namespace TELSAZO.Grade.Utilities
{
	class CommandHelpers
	{
		/// <summary>
		/// Returns null when the input is null or every mesh is null or has no vertices, so callers
		/// get one kind of "no result" value.
		/// </summary>
		private static Mesh CombineMeshes(IEnumerable<Mesh> meshes)
		{
			if (meshes == null)
			{
				return null;
			}

			Mesh combinedMesh = new Mesh();

			// Iterate through each mesh in the input collection
			foreach (Mesh mesh in meshes)
			{
				if (mesh != null && mesh.Vertices.Count > 0)
				{
					// Append the current mesh to the combined mesh
					combinedMesh.Append(mesh);
				}
			}

			// Check if the combined mesh has any vertices
			if (combinedMesh.Vertices.Count == 0)
			{
				return null;
			}

			// Optionally, compute normals for the combined mesh
			combinedMesh.Normals.ComputeNormals();

			// Compact the mesh to remove unused vertices and faces
			combinedMesh.Compact();
			
			return combinedMesh;
		}

		public static Mesh GetMeshFromSelection(RhinoDoc doc)
		{
			// Create a GetObject instance to prompt the user to select a surface
			var go = new GetObject();
			go.SetCommandPrompt(Strings.SelectSurface);
				go.GeometryFilter = ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh;
				go.SubObjectSelect = false;  // Ensure whole surface is selected
				go.EnablePreSelect(true, true); // Enable pre-selection for easier selection
				go.AcceptNothing(false);

			// Capture the user’s selection
			if (go.Get() != GetResult.Object)
			{
				return null;  // User cancelled or didn’t selecct a valid object
			}

			// AcceptNothing(false) and a check for GetResult.Object mean at least one object was
			// picked, so index 0 is valid.
			var objRef = go.Object(0);
			var geometry = objRef.Geometry();

			// Define meshing parameters (better for accuracy and practical for your workflow)
			MeshingParameters mp = MeshingParameters.Default;
			double tol = doc.ModelAbsoluteTolerance;
			
			// If it's already a mesh, return the duplicated mesh
			if (geometry is Mesh existingMesh)
			{
				// The duplicate keeps the document object unchanged by later edits.
				return existingMesh.DuplicateMesh();  // Return duplicated mesh if it's already a mesh
			}
			
			Mesh[] mesh = null;
			
			// If it's a Brep or Surface, attempt to mesh it
			if (geometry is Brep brep)
			{
				mesh = Mesh.CreateFromBrep(brep, mp);
			}
			else if (geometry is Surface surface)
			{
				// Surfaces can be converted to Breps first
				var surfaceBrep = surface.ToBrep();
				mesh = Mesh.CreateFromBrep(surfaceBrep, mp);
			}
			
			// Check if meshing was successful and if there is at least one mesh
			if (mesh == null || mesh.Length == 0)
			{
				return null; // Return null if no mesh could be created
			}
			
			// If there is only one mesh, return it directly
			if (mesh.Length == 1)
			{
				// A single piece is returned as it is and skips CombineMeshes, so no normals are
				// computed and no compaction happens for it.
				return mesh[0];
			}
			
			// If there are multiple meshes, combine them and return a single mesh
			return CombineMeshes(mesh);
		}
	}
}
