/*
 * Moves a unit along a graph of WayPoint nodes. GoTo runs a breadth-first search from CurrentNode
 * to a destination, stores the node list in mypath, cuts it at the first unavailable node and
 * points nextNode at the first edge. Tick is then called repeatedly with a movement amount; it
 * advances positionRatio along the edge from CurrentNode to nextNode and, through ShiftMyPosition,
 * steps onto the next edge until the list runs out. ReconstructPath repeats the last search but
 * keeps the fraction already covered on the current edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rescue.Engine;
using Rescue.Engine.Map;

namespace Rescue.AI
{
    public class PathFinder
    {

        /// <summary>
        /// End of the edge being walked; equals CurrentNode when idle.
        /// </summary>
        private WayPoint nextNode;
        private WayPoint DestinationPoint;
        private List<int> path;
        /// <summary>
        /// Nodes still to walk; while moving, index 0 is the same node as CurrentNode.
        /// </summary>
        List<WayPoint> mypath;

        private bool reachedDestination;
        public bool HasReachedDestination {
            get { return reachedDestination; }
            private set { reachedDestination = value; }
        }
        private bool lastOrderCanceled;
        public bool HasLastOrderCanceled {
            get { return lastOrderCanceled; }
            set { lastOrderCanceled = value; }
        }
        /// <summary>
        /// Fraction of the current edge covered, from 0 at CurrentNode toward 1 at nextNode.
        /// </summary>
        private double positionRatio = 0;
        private WayPoint currentWayPoint;
        public WayPoint CurrentNode
        {
            get { return currentWayPoint; }
            private set { currentWayPoint = value; }
        }
        /// <summary>
        /// Set by ClearUnavailableNodes: true only when the path was cut before its last node.
        /// </summary>
        public bool HasAnyNodeBeenClearedDueToBlocks = false;
        /// <summary>
        /// Starts idle: HasReachedDestination true makes Tick return this node's point until GoTo
        /// is called.
        /// </summary>
        public PathFinder(WayPoint currentNode)
        {
            CurrentNode = currentNode;

            //return to start position
            positionRatio = 0;
            nextNode = currentNode;
           
            HasReachedDestination = true;
            HasLastOrderCanceled = false;
        }

        /// <summary>
        /// Called when positionRatio reaches 1, and any overshoot past the node is dropped.
        /// Example: mypath A,B,C on edge A-B: the count is 3, so CurrentNode becomes B, nextNode
        /// becomes C and the list becomes B,C; at the next arrival the count is 2, so C becomes
        /// CurrentNode and the walk ends.
        /// </summary>
        private void ShiftMyPosition()
        {
             //shift position CWP becomes NWP;
            positionRatio = 0; //at the nWP;
            if (mypath.Count > 2)
            {

                CurrentNode = mypath[1];
                nextNode = mypath[2];
 
                mypath.RemoveAt(0);

            }
            else
            {
                HasReachedDestination = true;
                CurrentNode = nextNode;
                DestinationPoint = CurrentNode;
            }
           
        }
        /// <summary>
        /// Returns the unit's position after moving movement units; rotation gets (0, edge angle to
        /// the X axis, 0), or zero when standing on a node.
        /// </summary>
        public Vector Tick(double movement,out Vector rotation)
        {
            // Checked first, so a unit whose node becomes unavailable stops and snaps back to that
            // node even mid-edge. mypath is null before the first GoTo, hence the null check.
            if (!CurrentNode.IsAvaible)
            {
                HasReachedDestination = true;
                if (mypath != null)
                    mypath.Clear();
                rotation = Vector.Zero;
                return CurrentNode.Point;

            }
            if (HasReachedDestination)
            {
                //we reached our destination position hopefully we are on the destination node
                rotation = Vector.Zero;
                return CurrentNode.Point;
            }
            else
            {
                Vector dirVector = nextNode.Point - CurrentNode.Point;

                if (HasLastOrderCanceled==true)
                {
                    //stay on current node
                    rotation = new Vector(0, dirVector.AngleToPosXAxis, 0);
                    return CurrentNode.Point + (dirVector * positionRatio);
                }
                else
                {
                    //if we have any order

                    double distance = dirVector.Magnitude;
                    // Movement is turned into a fraction of the edge length. For example, moving 2
                    // units on a 10-unit edge adds 0.2. A zero-length edge shifts at once, even
                    // with no movement.
                    double automaticMove = distance == 0 ? 1 : movement / distance;
                    positionRatio = positionRatio + automaticMove;
                    // On reaching or passing nextNode, the point returned is the node just
                    // reached.
                    if (positionRatio >= 1)
                    {
                        //if we have crossed the point shift the positiond and points
                        rotation = new Vector(0, dirVector.AngleToPosXAxis, 0);
                        ShiftMyPosition();
                        return CurrentNode.Point;
                    }
                    else
                    {
                        //if we are on the way
                        rotation = new Vector(0, dirVector.AngleToPosXAxis, 0);
                        return CurrentNode.Point + (dirVector * positionRatio);
                    }
                }
            }
           
        }
       
        /// <summary>
        /// Copies path up to and including its first unavailable node. Example: A,B(blocked),C
        /// returns A,B and sets the flag true; if only C is blocked all three are kept and the flag
        /// is false.
        /// </summary>
        public List<WayPoint> ClearUnavailableNodes(List<WayPoint> path)
        {

            List<WayPoint> myNewList = new List<WayPoint>();
            
            for (int i = 0; i < path.Count; i++)
            {
                if (!path[i].IsAvaible)
                {
                    
                    if (i==path.Count-1)
                    HasAnyNodeBeenClearedDueToBlocks = false;
                    else HasAnyNodeBeenClearedDueToBlocks = true;
                    myNewList.Add(path[i]);
                    return myNewList;
                }
                else
                {
                    myNewList.Add(path[i]);
                }
            }
            HasAnyNodeBeenClearedDueToBlocks = false;
            return myNewList;
        }

        //reconstructs the path with the same given orders if 
        //some nodes are blocked
        public void ReconstructPath()
        {
            if (HasReachedDestination ||HasLastOrderCanceled)
                return;
            // The search resets positionRatio, so the covered fraction is restored afterwards; it
            // then applies to the new first edge, whose end node may differ.
            double previousPosition = positionRatio;
            GoTo(DestinationPoint);
            //return to last construction statement
            positionRatio = previousPosition;
        }

        /// <summary>
        /// Linear scan; the strict comparison keeps the first of equally near points, and an empty
        /// list gives null.
        /// </summary>
        public static WayPoint GetNearestWayPoint(Vector position, List<WayPoint> wps)
        {
            double shortestDistanceNow = double.MaxValue;

            WayPoint nearestPoint =null;
            double distance;
            foreach (WayPoint w in wps)
            {
                distance = w.Point.Distance(position);
                if (distance < shortestDistanceNow)
                {
                    shortestDistanceNow = distance;
                    nearestPoint = w;
                }
            }
            return nearestPoint;

        }

        /// <summary>
        /// Snaps CurrentNode to the waypoint nearest to position, so the search starts from a graph
        /// node.
        /// </summary>
        public void GoTo(WayPoint destination,Vector position,List<WayPoint> wps)
        {
            CurrentNode = GetNearestWayPoint(position, wps);
            GoTo(destination);
        }

        private void GoTo(WayPoint destination)
        {
            if (destination == null)
            {
                return;
            }
            bool hasPathFinished = false;
            List<WayPoint> todo = new List<WayPoint>();
            List<WayPoint> done = new List<WayPoint>();
            WayPoint node;
            // Discovered edges as flat parent ID, child ID pairs, after one seed entry holding the
            // start ID.
            List<int> fromNodePairs = new List<int>();

            mypath = new List<WayPoint>();
            path = new List<int>();

            HasReachedDestination = false;
            HasLastOrderCanceled = false;
            DestinationPoint = destination;
            // The unit starts from the start of its first edge, and stays on the start node until
            // a path with another node is found.
            positionRatio = 0;
            nextNode = CurrentNode;

            todo.Add(CurrentNode);
            fromNodePairs.Add(CurrentNode.ID);
            while (todo.Count != 0)
            {
                node = todo.ElementAt(0);
                todo.RemoveAt(0);
                done.Add(node);
                if (node.ID == destination.ID)
                {
                    hasPathFinished = true;

                    // Reversing puts the seed last and each pair in child, parent order, so the
                    // loop follows parents back from the destination. Example: edges S-A, A-B:
                    // S,S,A,A,B reverses to B,A,A,S,S; B matches and the target becomes A, then A
                    // matches and the target becomes S, leaving S; adding S and reversing gives
                    // S,A,B.
                    fromNodePairs.Reverse();
                    int destinationToLookFor = destination.ID;
                    while (fromNodePairs.Count != 1)
                    {

                        if (fromNodePairs.ElementAt(0) == destinationToLookFor)
                        {
                            path.Add(fromNodePairs.ElementAt(0));
                            destinationToLookFor = fromNodePairs.ElementAt(1);
                        }

                        fromNodePairs.RemoveAt(0);
                        fromNodePairs.RemoveAt(0);
                    }
                    path.Add(CurrentNode.ID);
                    path.Reverse();

                     node=CurrentNode;
                    mypath.Add(CurrentNode);
                    // IDs are turned back into WayPoint objects by stepping through each node's
                    // Neighbours.
                    for (int i = 1; i < path.Count; i++)
                    {
                        foreach (WayPoint w in node.Neighbours)
                        {
                            if (path[i] == w.ID)
                            {
                                mypath.Add(w);

                                node = w;

                                break;
                            }
                        }
                    }

                    // If the start is the destination, mypath holds one node and nextNode stays
                    // on the start node, so the unit arrives where it is.
                    if (mypath.Count >=2)
                        nextNode = mypath[1];
                    break;

                }
                foreach (WayPoint neighbour in node.Neighbours)
                {
                    // A neighbour is queued only the first time it is seen, so each ID appears as
                    // a child at most once.
                    WayPoint pn = todo.Find(a => a.ID == neighbour.ID);
                    if (pn == null)
                        pn = done.Find(a => a.ID == neighbour.ID);

                    if (pn == null)
                    {
                        todo.Add(neighbour);
                        fromNodePairs.Add(node.ID);
                        fromNodePairs.Add(neighbour.ID);

                    }
                }
            }

            //no path found

            if (!hasPathFinished)
            {
                this.LogWarning("no way found");
            }
            // Runs even when no path was found. mypath is then empty and HasReachedDestination
            // stays false until Tick lands on the start node.
            mypath = ClearUnavailableNodes(mypath);


        }

    }
      
    

}
