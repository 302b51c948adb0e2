using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq; //for First() in pathfinding

//Wrapper class for hexagonmatrix, contains method to generate matrix of hexagons
//and various accessors.
//Because unity cannot serialize two-dimensional arrays, we must
//write our own way of using location as index.
//As getters and setters for this accessor we can use the standard N-indexing notation
public class HexagonManager : MonoBehaviour 
{
	public float sideLength = 2f;
	
	public int fieldWidth;
	public int fieldHeight;
	
	public Hexagon[] hexMatrix;
	
	public int emergencyCounter;
	
	//Standard notation matrix access as described in the class summary
	public Hexagon this[ int x, int y ]
	{
		get
		{
			return hexMatrix[ y*fieldWidth + x ];
		}
		
		set
		{
			hexMatrix[ y*fieldWidth + x ] = value;
		}
	}
	
	BitArray closed;
	List< Hexagon > open;
	int[] came_from;
	float[] g_score, f_score;
	
	public static HexagonManager reference;
	
	void Start()
	{
		closed = new BitArray(fieldWidth*fieldHeight);
		open = new List< Hexagon >();
		reference = this;
	}
	
	//Convenience function for clearing children when generating level from code
	//Generates hexagons using library method, rendering much easier.
	public void Construct()
	{
		List< GameObject > children = new List< GameObject >();
		
		foreach( Transform child in transform )
		{
			children.Add( child.gameObject );
		}
		
		System.Action<GameObject> destroyChild = delegate(GameObject child)
		{
			DestroyImmediate( child );
		};
		
		
		children.ForEach( destroyChild );
	
		HexGenerator.GenerateHexagons( sideLength, fieldWidth, fieldHeight, transform, this );
	}
	
	public Vector3[ ] GetVectorPath(Hexagon origin, Hexagon destination)
	{
		if( FindPath( origin, destination ) )
		{
			return ConstructVectorPath( destination.bitIndex  );
		}
		else
		{
			return new Vector3[] { origin.transform.position };
		}
	}
	
	public string GetPathString(Hexagon origin, Hexagon destination)
	{
		if( FindPath( origin, destination ) )
		{
			return ConstructPath( destination.bitIndex  );
		}
		else
		{
			return string.Empty;
		}
	}
	
	public Hexagon GetPathNextNode(Hexagon origin, Hexagon destination)
	{
		if( FindPath( origin, destination ) )
		{
			return GetNextNodeInPath( origin.bitIndex, destination.bitIndex  );
		}
		else
		{
			return origin;
		}
	}
	
	//Find path between positions using A* and a destination space
	public bool FindPath (Hexagon origin, Hexagon destination)
	{
		came_from = new int[fieldWidth*fieldHeight];
		
		//Cost of get from start to one of the hexagons
		g_score = new float[fieldWidth*fieldHeight];
		//Estimated distance to goal from one of the hexagons
		f_score = new float[fieldWidth*fieldHeight];
		
		closed.SetAll(false);
		
		open.Clear();
		emergencyCounter = 0;
		
		//Add first hexagon (start) to open set
		open.Add(origin);
		
		f_score[origin.bitIndex] = CostEstimate(origin, destination);
		
		//Main loop

		while( open.Count > 0 && emergencyCounter < 500 )
		{
			//Expand who has the least estimated cost of a path through it to the goal
			Hexagon currentBest = open.OrderBy( v => f_score[v.bitIndex] ).First();
			
			//No more expanding if the current hexagon is the goal
			//Because we are using a euclidean distance metric as a way to make heuristics, 
			//the destination will be met before we expand all nodes.
			if( currentBest == destination )
			{
				return true;
			}
		
			//If it is not the goal, we will want to expand hexagons towards our target
			//But first we update our open set first
			open.Remove(currentBest);
			//Close the current best hexagon because we are going to expand it next
			closed.Set(currentBest.bitIndex, true);
		
			//Continue exploring around our expanded node using A* to figure out if this node is closer to our goal than the others	
			//Evaluate linked neighbors of current best
			for(int j=0; j<6; j++ )
			{
				Hexagon neighbor = currentBest.linkedNodes[ j ];
				
				//Go to next neighbor if edge case (null or blocked)
				if( neighbor == null || neighbor.blockedForPathing )
				{
					continue;
				}
				
				//go to next neighbor if this neighbor is closed
				if( closed[neighbor.bitIndex] )
				{
					continue;
				}
				
				bool update = false;
				
				//Discover new hexagon
				if( open.Contains( neighbor ) == false)
				{
					update = true;
					open.Add( neighbor );
				}
				
				//Update distance for open hex if this connection is better
				if( update || g_score[currentBest.bitIndex]+1 < g_score[ neighbor.bitIndex ] )
				{
					came_from[neighbor.bitIndex] = currentBest.bitIndex+1;
					g_score[ neighbor.bitIndex ] = g_score[currentBest.bitIndex]+1;
					f_score[ neighbor.bitIndex ] = g_score[neighbor.bitIndex] + CostEstimate( neighbor, destination );
				}
			}
		
			emergencyCounter++;
		}
		
		//return false if there was no route
		return false;
	}
	
	Hexagon GetNextNodeInPath(int origin, int destination)
	{
		if( origin == destination )
		{
			return hexMatrix[ destination ];
		}
		
		int hex = destination;
		
		while( came_from[hex]-1 != origin )
		{	
			hex = came_from[hex]-1;
		}
		
		return hexMatrix[ hex ];
	}
	
	Vector3[ ] ConstructVectorPath(int destination)
	{		
		if( came_from[ destination ]>0 )
		{
			//Recursive pahfinding setup (inverse)
			List< Vector3 > path = ConstructVectorPath( came_from[destination]-1 ).ToList();
			path.AddRange( new Vector3[]{hexMatrix[ destination ].transform.position} );
			
			return path.ToArray();
		}

		return new Vector3[]{hexMatrix[ destination ].transform.position};
	}
	
	string ConstructPath(int destination)
	{		
		if( came_from[ destination ]>0 )
		{
			//Recursive pahfinding setup (inverse)
			return ConstructPath( came_from[destination]-1 ) + ":" + CoordinatesFromIndex( destination );
		}

		return CoordinatesFromIndex( destination );
	}
	
	string CoordinatesFromIndex(int index)
	{
		return ( index%fieldWidth ) + "," +  Mathf.FloorToInt( index/fieldWidth );
	}
	
	//Euclidean distance estimate from point to point
	float CostEstimate(Hexagon origin, Hexagon destination)
	{
		if( origin != null )
		{
			if( destination != null )
			{
				return Vector3.Distance( origin.transform.position, destination.transform.position );
			}
			else
			{
				return Vector3.Distance( origin.transform.position, destination.transform.position );
			}
		}
		else
		{
			return Vector3.Distance( origin.transform.position, destination.transform.position );
		}
	}
}
