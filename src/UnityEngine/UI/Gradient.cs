/*
 * UI mesh effect that colours vertices by height. It finds the lowest and highest y in the vertex
 * stream, then sets each vertex's colour by blending bottomColor toward topColor according to
 * where its y falls in that span.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	[AddComponentMenu("UI/Effects/Gradient")]
	public class Gradient : BaseMeshEffect
	{
		public Color32 topColor = Color.white;
		public Color32 bottomColor = Color.black;

		public override void ModifyMesh(VertexHelper helper)
		{
			// The vertex-count check also guards the vertexList[0] reads below.
			if (!IsActive() || helper.currentVertCount == 0)
			{
				return;
			}

			var vertexList = new List<UIVertex>();
			// The stream repeats shared corners once per triangle, which still gives the same
			// lowest and highest y as the vertices updated below.
			helper.GetUIVertexStream(vertexList);

			float bottomY = vertexList[0].position.y;
			float topY = vertexList[0].position.y;

			for (int i = 1; i < vertexList.Count; i++) {
				float y = vertexList[i].position.y;
				// The else-if is enough because the first vertex seeds both the top and the
				// bottom.
				if (y > topY) {
					topY = y;
				}
				else if (y < bottomY) {
					bottomY = y;
				}
			}

			float uiElementHeight = topY - bottomY;

			UIVertex vertex = new UIVertex();
			for (int i = 0; i < helper.currentVertCount; ++i)
			{
				helper.PopulateUIVertex(ref vertex, i);
				// Example: with bottom -10 and top 30, a vertex at y 10 gives t = 0.5, the
				// midpoint colour; Color32.Lerp clamps t to 0 to 1.
				vertex.color = Color32.Lerp(bottomColor,topColor,(vertex.position.y - bottomY) / uiElementHeight);


				helper.SetUIVertex(vertex, i);
			}
		}
	}
}
