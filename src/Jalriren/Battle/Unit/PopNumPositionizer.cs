/*
 * Hands out one of six fixed local offsets at random, never repeating one until all six have been
 * used, then starts over. Each instance keeps its own used flags, built in Awake.
 */
using System.Linq;
using UnityEngine;

namespace Jalriren.Battle.Unit
{
    public class PopNumPositionizer : MonoBehaviour
    {
        private readonly Vector3[] _positionMesh = new Vector3[]
        {
            new Vector3(-0.7f,  0.5f, 0),
            new Vector3( 0.7f,  0.5f, 0),
            new Vector3( 0.7f,  2.2f, 0),
            new Vector3(-0.7f,  2.2f, 0),
            new Vector3( 1.1f,  1.35f, 0),
            new Vector3(-1.1f,  1.35f, 0),
        };

        private Node[] _positionNodes;

        private void Awake()
        {
            _positionNodes = new Node[_positionMesh.Length];
            for (int i = 0; i < _positionNodes.Length; ++i)
            {
                _positionNodes[i] = new Node(i);
            }
        }

        public void GetPosition(out Vector3 dst)
        {
            // Once all six nodes are marked used, every flag is cleared and the full set is
            // eligible again. So the first six calls, and each run of six after a reset, return
            // six distinct offsets.
            Node[] usableNodes = _positionNodes.Where(node => node.used == false).ToArray();
            if (usableNodes.Length == 0)
            {
                System.Array.ForEach(_positionNodes, node => node.used = false);
                usableNodes = _positionNodes;
            }

            // The int overload of Random.Range excludes its upper bound, so any index from 0 to
            // Length − 1 can be chosen.
            Node selectedNode = usableNodes[Random.Range(0, usableNodes.Length)];
            dst = _positionMesh[selectedNode.index];
            selectedNode.used = true;
        }

        private class Node
        {
            public int index;
            public bool used;

            public Node(int idx)
            {
                index = idx;
            }
        }
    }
}
