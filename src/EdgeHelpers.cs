/*
 * Builds the edge list of an indexed triangle mesh, keeps only the boundary edges, and orders
 * those edges into a chain. Call GetEdges first, then FindBoundary, then SortEdges; each step
 * returns a new list and leaves its input unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public static class EdgeHelpers
{
   /// <summary>
   /// One directed edge from v1 to v2, tagged with the triangle it came from.
   /// </summary>
   public struct Edge
   {
      public int v1;
      public int v2;
      public int triangleIndex;

      public Edge(int aV1, int aV2, int aIndex)
      {
         v1 = aV1;
         v2 = aV2;
         triangleIndex = aIndex;
      }
   }

   /// <summary>
   /// aIndices is read three at a time, so its length must be a multiple of 3. triangleIndex holds
   /// the offset of the triangle's first index rather than a triangle count, so the second
   /// triangle's edges get 3.
   /// </summary>
   public static List<Edge> GetEdges(int[] aIndices)
   {
      List<Edge> result = new List<Edge>();
      for (int i = 0; i < aIndices.Length; i += 3)
      {
         int v1 = aIndices[i];
         int v2 = aIndices[i + 1];
         int v3 = aIndices[i + 2];
         result.Add(new Edge(v1,v2, i));
         result.Add(new Edge(v2,v3, i));
         result.Add(new Edge(v3,v1, i));
      }
      return result;
   }
   /// <summary>
   /// An edge shared by two triangles with the same winding shows up once as (a,b) and once as
   /// (b,a), so every such pair is dropped. For triangles 0,1,2 and 2,1,3, the pair (1,2)/(2,1)
   /// goes and four edges remain.
   /// </summary>
   public static List<Edge> FindBoundary(this List<Edge> aEdges)
   {
      List<Edge> result = new List<Edge>(aEdges);
      for (int i = result.Count - 1; i > 0; i--)
      {
         for (int n = i - 1; n >= 0; n--)
         {
            if (result[i].v1 == result[n].v2 && result[i].v2 == result[n].v1)
            {
               // shared edge so remove both
               result.RemoveAt(i);
               result.RemoveAt(n);
               // Two earlier-or-current items were removed, so this decrement plus the loop's own
               // moves i back past both.
               i--;
               break;
            }
         }
      }
      return result;
   }
   /// <summary>
   /// Greedy chaining: for each position, the first later edge that starts where the current one
   /// ends is swapped into the next slot. If no edge matches, the order stays unchanged from that
   /// point on.
   /// </summary>
   public static List<Edge> SortEdges(this List<Edge> aEdges)
   {
      List<Edge> result = new List<Edge>(aEdges);
      for(int i = 0; i < result.Count -2; i++)
      {
         Edge E = result[i];
         for (int n = i + 1; n < result.Count; n++)
         {
            Edge a = result[n];
            if (E.v2 == a.v1)
            {
               // in this case they are already in order so just continoue with the next one
               if(n == i+1)
                  break;
               // if we found a match, swap them with the next one after "i"
               result[n] = result[i+1];
               result[i+1] = a;
               break;
            }
         }
      }
      return result;
   }
}
