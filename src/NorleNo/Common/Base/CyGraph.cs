using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
  /// <summary>
  /// A set of <see cref="CyGraphNode&lt;N,E&gt;"/> and <see cref="CyGraphEdge&lt;N,E&gt;"/> whose associations can 
  /// be represented as <b>Directed</b> or <b>Undirected(Bidirectional)</b> mathematical 
  /// graph.
  /// <br>In an <b>Undirected(bidirectional)</b> graph, an edge 
  /// is a set of nodes; in a <b>Directed</b> graph, a directed edge is an ordered pair of 
  /// nodes.</br>
  /// It can contain cycles if needed, and only the component (nodes or edges) managment
  /// methods of this class deals with the data and identifiers of nodes and edges.
  /// All the data that are maintained, are "value" containers and their references or copies
  /// as provided by the client are not interpreted during execution of this class.
  /// Each node-data and edge-data are unique and intrinsically mapped to their owners/containers, and 
  /// there isn't anyway to delete directly on the data, but rather via the parent reference 
  /// to the graph. This way, the data will always be maintained by the graph, ensuring safe 
  /// transfer within a graph (data being the ref, it can be moved around, even if it were 
  /// the sole owner)
  /// </summary>
  public class CyGraph<N, E>
  {
    /// <summary>
    /// The next Id to use for allocation of node ids.
    /// </summary>
    int m_nodeAllocId = 0;

    /// <summary>
    /// The next Id to use for allocation of edge ids.
    /// </summary>
    int m_edgeAllocId = 0;

    /// <summary>
    /// A list of <see cref="CyGraphNode&lt;N,E&gt;"/> containing all the nodes in this graph.
    /// </summary>
    List<CyGraphNode<N, E>> m_nodes = new List<CyGraphNode<N, E>>();

    /// <summary>
    /// A list of <see cref="CyGraphEdge&lt;N,E&gt;"/> containing all the edges in this graph. 
    /// </summary>
    List<CyGraphEdge<N, E>> m_edges = new List<CyGraphEdge<N, E>>();


    /// <summary>
    /// Indicates whether the edges are directed or not.
    /// </summary>
    bool m_isDirected;

    /// <summary>
    /// Whether this graph topology is Directed or Undirected (or Bidirectional)
    /// </summary>
    public bool IsDirected { get { return m_isDirected; } }

    /// <summary>
    /// Create a new Graph object representing relationship of nodes through a set of Directed edges.
    /// </summary>
    public CyGraph()
      : this(true)
    {}

    public CyGraph( bool isDirected )
    {
      m_isDirected = isDirected;
    }

    /// <summary>
    /// Add a new node whose data is "nodeData" to the graph.
    /// <see cref="CyGraphNode&lt;N,E&gt;"/> 
    /// </summary>
    public CyGraphNode<N, E> AddNode( N nodeData )
    {
      // Ids count up from zero in insertion order and match the index in m_nodes. GetNodeById and
      // RemoveNodeById rely on this, and removal nulls the slot instead of shrinking the list so
      // later ids keep their index.
      CyGraphNode<N, E> newNode = new CyGraphNode<N, E>( nodeData, m_nodeAllocId++, this.m_isDirected );
      m_nodes.Add( newNode );
      return newNode;
    }

    /// <summary>
    /// Adds a link from node u to v. 
    /// <see cref="CyGraphEdge&lt;N,E&gt;"/> 
    /// </summary>
    public CyGraphEdge<N, E> AddEdge( CyGraphNode<N, E> u, CyGraphNode<N, E> v )
    {
      // default(E) is null for a reference type E and zero-like for a value type.
      return AddEdge( default( E ), u, v );
    }

    /// <summary>
    /// Adds a link from node u to v, and assigns a relationship amongst them
    /// <see cref="CyGraphEdge&lt;N,E&gt;"/> 
    /// </summary>
    public CyGraphEdge<N, E> AddEdge( E edgeData, CyGraphNode<N, E> u, CyGraphNode<N, E> v )
    {
      CyGraphEdge<N, E> edge = new CyGraphEdge<N, E>( edgeData, m_edgeAllocId++, this.m_isDirected );
      m_edges.Add( edge );

      // Source and Sink assert that the edge is directed, so an undirected graph uses U and V.
      if ( this.m_isDirected )
      {
        edge.Source = u;
        edge.Sink = v;
      }
      else
      {
        edge.U = u;
        edge.V = v;
      }

      // In an undirected graph InEdges is the same list as OutEdges. A self-loop, where u is v, is
      // then added twice to that one list.
      u.OutEdges.Add( edge );
      v.InEdges.Add( edge );

      return edge;
    }

    /// <summary>
    /// The lists returned here can hold null entries for removed nodes or edges.
    /// </summary>
    public List<CyGraphNode<N,E>> Nodes{get{return m_nodes;}}

    public List<CyGraphEdge<N,E>> Edges{get{return m_edges;}}


    /// <summary>
    /// Remote client of this API can use this to iterate through all the node objects
    /// </summary>
    /// <param name="nodeId">The id of the target node</param>
    public CyGraphNode<N,E> GetNodeById(Int32 nodeId)
    {
      // Ids index the list directly: an id outside the range throws ArgumentOutOfRangeException,
      // and a removed id returns null.
      return m_nodes[nodeId];
    }

    /// <summary>
    /// Remote client of this API can use this to iterate through all the edge objects.
    /// </summary>
    /// <param name="edgeId">The id of target node</param>
    public CyGraphEdge<N,E> GetEdgeById(Int32 edgeId)
    {
      return m_edges[edgeId];
    }

    /// <summary>
    /// Remove the edge represented by the given unique identifier from this collection.
    /// </summary>
    public void RemoveEdgeById(Int32 edgeId)
    {
      // An out-of-range id throws. An id that was already removed is a null entry and is skipped,
      // so a repeated removal does nothing.
      CyGraphEdge<N,E> theEdge = m_edges[edgeId];
      if ( theEdge != null )
      {
        if ( m_isDirected )
        {
          theEdge.Source.OutEdges.Remove( theEdge );
          theEdge.Sink.InEdges.Remove( theEdge );
        }
        else
        {
          theEdge.U.OutEdges.Remove( theEdge );
          theEdge.V.InEdges.Remove( theEdge );
        }
        // The slot is set to null, not removed, so that the ids of all later edges still match
        // their list indexes.
        m_edges[edgeId] = null;
      }
    }

    /// <summary>
    /// Remove the node represented by the given unique identifier from this collection.
    /// </summary>
    public void RemoveNodeById(Int32 nodeId)
    {
      CyGraphNode<N,E> theNode = m_nodes[nodeId];
      if( theNode != null )
      {
        // Ids are collected first because RemoveEdgeById changes InEdges and OutEdges, and
        // removing them while iterating those lists with foreach would throw.
        List<int> edgeIdsToRemove = new List<int>( );
        foreach( CyGraphEdge<N,E> inEdge in theNode.InEdges )
        {
          edgeIdsToRemove.Add( inEdge.Id );
        }

        foreach ( CyGraphEdge<N,E> outEdge in theNode.OutEdges )
        {
          edgeIdsToRemove.Add( outEdge.Id );
        }

        // In an undirected graph both loops read the same aliased list, so each edge id appears
        // twice. The second removal finds a null slot and is skipped.
        foreach ( Int32  edgeIdToRemove in edgeIdsToRemove )
        {
          RemoveEdgeById( edgeIdToRemove );
        }

        m_nodes[ nodeId ] = null;
      }
    }

    /// <summary>
    /// Checks whether there is a Directed cyclic relation going out from the starting node presented in a best effort result.
    /// If there is one, true otherwise false.
    /// This technique does not guarantee to find all connections to the start and as such there is not a guarantee that changing
    /// the order (add/remove runs) will yield the same results. The best way to guarantee consistency is to remove all possible connection edges
    /// and between calls to not change the graph's structure. 
    /// 
    /// The method works by running a DFS search out from the start, when it bottoms out it goes back up to the previous node.
    /// At this point it checks the other nodes added to the edge list and will process those as its own searches using the newly tested
    /// nodes as drop points.  
    /// 
    /// So in the best case, assuming it was searching a DAG, it would never have to go back up the tree to find more edges.  It would 
    /// trace the entire tree out and conclude that no cycles are possible off this start node (that is currently the bottom of its search
    /// path).
    /// 
    /// In a less pleasant scenario, where the start node is above a loop.  The search would bottom out on the loop before finding it.  
    /// When it backed up the one to the nodes that might be above it, an edge would already exist.  The search would then tell it that
    /// the node being processed is above a loop. This loop detection is done by the Visitors in the Traverse Algorithms.
    /// </summary>
    public bool HasCycle( CyGraphNode<N, E> start )
    {
      CyGraphEdge<N,E> detectEdge = null;
      return HasCycle( start, ref detectEdge );
    }

    /// <summary>
    /// Checks whether there is a Directed cyclic relation going out from the starting node presented in a best effort result.
    /// If there is one, true otherwise false.
    /// This technique does not guarantee to find all connections to the start and as such there is not a guarantee that changing
    /// the order (add/remove runs) will yield the same results. The best way to guarantee consistency is to remove all possible connection edges
    /// and between calls to not change the graph's structure. 
    /// 
    /// The method works by running a DFS search out from the start, when it bottoms out it goes back up to the previous node.
    /// At this point it checks the other nodes added to the edge list and will process those as its own searches using the newly tested
    /// nodes as drop points.  
    /// 
    /// So in the best case, assuming it was searching a DAG, it would never have to go back up the tree to find more edges.  It would 
    /// trace the entire tree out and conclude that no cycles are possible off this start node (that is currently the bottom of its search
    /// path).
    /// 
    /// In a less pleasant scenario, where the start node is above a loop.  The search would bottom out on the loop before finding it.  
    /// When it backed up the one to the nodes that might be above it, an edge would already exist.  The search would then tell it that
    /// the node being processed is above a loop. This loop detection is done by the Visitors in the Traverse Algorithms.
    /// 
    /// This overload, when a cycle is detected, provides access to the edge which closes the cycle.
    /// </summary>
    public bool HasCycle( CyGraphNode<N, E> start, ref CyGraphEdge<N,E> cycleDetectEdge )
    {
      CyGraphDfsTraversal<N,E> dfs = new CyGraphDfsTraversal<N,E>( this );
      CyGraphEdge<N,E> detectEdge = null;
      bool hasCycle = false;
      dfs.VisitEdge += new EventHandler<CyGraphDfsTraversal<N,E>.CyGraphEdgeEventArg>( delegate( object sender, CyGraphDfsTraversal<N, E>.CyGraphEdgeEventArg e )
      {
        if (e.EdgeType == CyGraphDfsTraversal<N,E>.EdgeType.BACK)
        {
          // Stops at the first back edge, so only one closing edge is reported even when more
          // cycles exist.
          dfs.AbortTraversal();
          hasCycle = true;
          detectEdge = e.VisitedEdge;
        }
      } );

      dfs.Traverse( start );
      // The ref argument is overwritten on every call and is left null when no cycle is found.
      cycleDetectEdge = detectEdge;

      return hasCycle;
    }
  }


  /// <summary>
  /// Represents a component within a <see cref="CyGraph&lt;N,E&gt;"/>. 
  /// A component can be a <see cref="CyGraphNode&lt;N,E&gt;"/> (data for node) or a 
  /// <see cref="CyGraphEdge&lt;N,E&gt;"/> (data for edge). 
  /// <br>This class represents the mutual properties that both the above two have, that is, 
  /// the ability to hold <see cref="System.Object"/>.</br>
  /// </summary>
  public abstract class CyGraphComponent
  {
    /// <summary>
    /// Unique identifier
    /// </summary>
    int m_id;

    protected CyGraphComponent( Int32 id )
    {
      this.m_id = id;
    }


    /// <summary>
    /// Get the unique identifier for this node or edge
    /// </summary>
    public Int32 Id
    {
      get
      {
        return m_id;
      }
    }     
  }



  public abstract class CyGraphComponent<T> :CyGraphComponent
  {
    T m_data;

    protected CyGraphComponent( T data, Int32 id )
      : base( id )
    {
      this.m_data = data;
    }



    /// <summary>
    /// Get/Set the generic data that uniquely identifies this node or edge. 
    /// </summary>
    public T Data
    {
      get
      {
        return m_data;
      }

      set
      {
        this.m_data = value;
      }
    }

    public override string ToString( )
    {
      // Null data is shown as "null".
      return "[" + this.GetType().Name + " id=" + this.Id + " data=" + ( m_data == null ? "null" : m_data.ToString() ) + "]";
    }


  }


  /// <summary>
  /// Represents a graph component which represents data (a node). The component 
  /// has a list of edges going in and another list of edges
  /// connecting out.
  /// </summary>
  public sealed class CyGraphNode<N,E> : CyGraphComponent<N>
  {
     /// <summary>
    /// list of edges which connect to this node's data. If no edge is connected
    /// m_inEdge.Count=0
    /// </summary>
    List<CyGraphEdge<N,E>> m_inEdges;

    /// <summary>
    /// list of edges which this node's data connects to. If no edge is connected,
    /// m_outEdge.Count=0
    /// </summary>
    List<CyGraphEdge<N,E>> m_outEdges;



    public CyGraphNode( N nodeData, Int32 id, bool isGraphDirected ) 
      : base( nodeData, id )
    {
      m_outEdges = new List<CyGraphEdge<N,E>>();

      if (isGraphDirected)
      {
        // A directed node keeps separate in and out lists; the else branch shares one list between
        // them.
        m_inEdges = new List<CyGraphEdge<N,E>>();
      }
      else
      {
        // Not directed? Then In links are same as Out links, so alias them.
        // There is still an In and Out "concept", but there is no difference
        // between the two.

        m_inEdges = m_outEdges;
      }
    }



    /// <summary>
    /// List of edges which connect to this node's data. 
    /// If no edge is connected m_inEdge.Count = 0
    /// </summary>
    public List<CyGraphEdge<N,E>> InEdges { get { return m_inEdges; } }

    /// <summary>
    /// List of edges which this node's data connect to. 
    /// If no edge is connected OutEdges.Count=0. 
    /// </summary>
    public List<CyGraphEdge<N,E>> OutEdges { get { return m_outEdges; } }
  }

  /// <summary>
  /// Represents a pair of relation between two components (nodes). An edge has
  /// a component from which it orginates, called source, or "u" for undirected graph, 
  /// and another component which it terminates to, called sink, or "v" for undirected graph. 
  /// Each edge maintains these two references.
  /// Also, it maintains the data of the edge, which may be used to assist higher level
  /// algorithms on the graph.
  /// </summary>
  public sealed class CyGraphEdge<N,E> : CyGraphComponent<E>
  {

    /// <summary>
    /// The node this edge comes from
    /// </summary>
    CyGraphNode<N,E> m_source;

    /// <summary>
    /// The node the edge terminates to.
    /// </summary>
    CyGraphNode<N,E> m_sink;

    /// <summary>
    /// Indicates whether this edge is directed or not
    /// </summary>
    bool m_isDirectedEdge;



    /// <summary>
    /// Create a new directed edge, where the direction is from u to v, where
    /// "u" and "v" are named "source" and "sink".
    /// </summary>
    public CyGraphEdge( E edgeData, Int32 id, bool isDirectedEdge )
      : base( edgeData, id )
    {
      this.m_isDirectedEdge = isDirectedEdge;
    }

    /// <summary>
    /// Get/Set the source of this edge. "u" in direction (u,v) for undirected graphs.
    /// </summary>
    public CyGraphNode<N,E> U { get { Trace.Assert( !m_isDirectedEdge ); return m_source; } set { Trace.Assert( !m_isDirectedEdge ); m_source = value; } }

    /// <summary>
    /// Get/Set the source of this edge. 
    /// </summary>
    public CyGraphNode<N,E> Source { get { Trace.Assert( m_isDirectedEdge ); return m_source; } set { Trace.Assert( m_isDirectedEdge ); m_source = value; } }

    /// <summary>
    /// Get/Set the node this edge terminates to. "v" in direction (u,v) for undirected graphs.
    /// </summary>
    public CyGraphNode<N,E> V { get { Trace.Assert( !m_isDirectedEdge ); return m_sink; } set { Trace.Assert( !m_isDirectedEdge ); m_sink = value; } }

    /// <summary>
    /// Get/Set the sink of this edge. 
    /// </summary>
    public CyGraphNode<N,E> Sink { get { Trace.Assert( m_isDirectedEdge ); return m_sink; } set { Trace.Assert( m_isDirectedEdge ); m_sink = value; } }

    public CyGraphNode<N,E> GetAdjacentNode( CyGraphNode<N, E> fromNode )
    {
      if (m_isDirectedEdge)
      {
        // A directed edge can be followed only from its source; from any other node the result is
        // null.
        if (!object.ReferenceEquals( fromNode, m_source ))
        {
          // Can't get from this node along this edge.
          return null;
        }

        // The sole answer
        return m_sink;
      }
      else
      {
        // Undirected, so the adjacent node will be either source or sink.
        if (object.ReferenceEquals( m_source, fromNode ))
        {
          return m_sink;
        }
        else
        {
          // Any node other than the source gets the source back, even a node that does not lie on
          // this edge.
          return m_source;
        }
      }
    }
  }

  public class CyGraphNodeEventArg<N,E> : EventArgs
  {
    public readonly CyGraphNode<N,E> VisitedNode;

    public CyGraphNodeEventArg( CyGraphNode<N,E> node )
    {
      VisitedNode = node;
    }
  }




  /// <summary>
  /// Computes a topological ordering of the nodes in a directed acyclic graph (DAG). 
  /// 
  /// There are two ways to use this class. If only the topologically sorted node ordering is desired,
  /// call TopologicalSort(); From this, the caller can test whether the graph is DAG or not.
  /// 
  /// If the caller wants the nodes in cycle, TopologicalSort(out cycle) can be invoked. 
  /// This will collect all the cyclic routes, aside from the ordering it's going to return.
  /// </summary>
  public class CyGraphTopologicalSort<N,E>
  {
    CyGraph<N, E> m_graph;

    public CyGraphTopologicalSort( CyGraph<N, E> g )
    {
      m_graph = g;
    }

    /// <summary>
    /// Topologically sorts the nodes of the graph and returns a list of the nodes if there is no cyle or
    /// an empty list if any cycle is encountered
    /// </summary>
    public LinkedList<CyGraphNode<N,E>> TopologicalSort()
    {
      List<List<CyGraphNode<N,E>>> dummyCycle;
      return TopologicalSort( false, out dummyCycle );
    }

    /// <summary>
    /// Topologically sorts the nodes of the graph and returns a list of the nodes. 
    /// All the cycles detected (invalid ordering) will be collected in the "cycles" parameter.
    /// </summary>
    public LinkedList<CyGraphNode<N,E>> TopologicalSort( out List<List<CyGraphNode<N,E>>> cycles )
    {
      return TopologicalSort( true, out cycles );
    }

    private LinkedList<CyGraphNode<N,E>> TopologicalSort( bool reportCycles, out List<List<CyGraphNode<N,E>>> cycles )
    {
      List<List<CyGraphNode<N,E>>> tmpCycles;
      
      CyGraphDfsTraversal<N,E> trav = new CyGraphDfsTraversal<N,E>( m_graph );
      LinkedList<CyGraphNode<N,E>> ret = new LinkedList<CyGraphNode<N,E>>();
      // Holds the current DFS path from root to the node being visited. Node visits append to it
      // and finish events pop from it, so a cycle can be read back from its tail.
      LinkedList<CyGraphNode<N,E>> path = new LinkedList<CyGraphNode<N,E>>( );

      if (reportCycles)
      {
        tmpCycles = new List<List<CyGraphNode<N,E>>>();
      }
      else
      {
        tmpCycles = null;
      }

      trav.VisitNode += new EventHandler<CyGraphNodeEventArg<N,E>>( delegate( object sender, CyGraphNodeEventArg<N, E> e )
      {
        path.AddLast( e.VisitedNode ); 
      } );

      trav.VisitEdge += new EventHandler<CyGraphDfsTraversal<N,E>.CyGraphEdgeEventArg>( delegate( object sender, CyGraphDfsTraversal<N, E>.CyGraphEdgeEventArg e )
      {
        if (e.EdgeType == CyGraphDfsTraversal<N,E>.EdgeType.BACK)
        {
          if (reportCycles)
          {
            // A back edge points to an ancestor that is still on the path, so walking back from
            // the path's tail reaches it. Example: with path A,B,C and a back edge C to A, the
            // cycle is collected as C,B,A.
            CyGraphNode<N,E> cyclePoint = e.VisitedEdge.Sink;
            LinkedListNode<CyGraphNode<N,E>> listPos = path.Last;
            
            List<CyGraphNode<N,E>> cycleNodes = new List<CyGraphNode<N,E>>();

            while (!object.ReferenceEquals( listPos.Value, cyclePoint ))
            {
              cycleNodes.Add( listPos.Value );
              listPos = listPos.Previous;
            }
            cycleNodes.Add( cyclePoint );

            tmpCycles.Add( cycleNodes );
          }
          else
          {
            // Without cycle reporting, the first back edge stops the traversal, and clearing the
            // result makes an empty list the signal for a cycle. A graph with no nodes also
            // returns empty.
            trav.AbortTraversal();
            ret.Clear();
          }
        }
      } );

      trav.FinishNode += new EventHandler<CyGraphNodeEventArg<N,E>>( delegate( object sender, CyGraphNodeEventArg<N, E> e )
      {
        // A node is put at the front when it finishes, so every node ends up before all the nodes
        // reachable from it. This reversed finish order is the topological order.
        ret.AddFirst( e.VisitedNode ); 
        path.RemoveLast();
      } );

      trav.Traverse();
      cycles = tmpCycles;
      return ret;
    }
  }
}
