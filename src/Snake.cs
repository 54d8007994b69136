/*
 * Draws a snake as a chain of cubic Bezier curves on a LineRenderer, running from a moving head
 * dot through a list of tail points to an optional shrinking end segment. Create,
 * InsertFirstNodeToTail and RemoveLastNodeFromTail change the tail list. Update rebuilds the
 * vertex list each frame through RenderSnake, which calls ComputeHeadNode to stretch the head
 * curve by the distance travelled since the last insertion. These methods share the head, tail and
 * path-length fields, and Clear resets them all.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Snake : MonoBehaviour{

    private const float WIDTH_FACTOR = 0.66f;
    /// <summary>
    /// Points are drawn at z minus this fraction of z, so a head at z 10 puts the line at z 9.
    /// </summary>
    private const float Z_POS_FACTOR = 0.1f;
    private const int SEGMENTS_PER_CURVE = 10;
    /// <summary>
    /// When true, Update draws even if the parent checks fail, and ComputeHeadNode keeps the last
    /// head curve.
    /// </summary>
    private bool render = false;

    /// <summary>
    /// Static, so every Snake instance shares this one list.
    /// </summary>
    public static List<int> deadSnakes = new List<int>();

    #region "Variables relative to the Head"
    private int headId;
    private ObjectDot head;
    private float mass;
    private float velocity;
    #endregion

    #region "Variables relative to the Tail"
    [SerializeField]
    private LineRenderer tailRenderer;
    /// <summary>
    /// Ordered from the head side (index 0) to the end; each point holds a node and two Bezier
    /// control points.
    /// </summary>
    private List<SnakePoint> tail = new List<SnakePoint>();
    private Vector3 tailDir;
    /// <summary>
    /// Copy of the last removed tail point, used as the far end of the shrinking segment.
    /// </summary>
    private SnakePoint tailNode;
    private List<Vector3> allPointsToDraw = new List<Vector3>();
    private SnakePoint headNode;
    private Vector3 lastHeadPos;
    /// <summary>
    /// Distance the head has moved since the front point was inserted; it sets the length of the
    /// head-side control handles.
    /// </summary>
    private float headPathLength;
    private float tailPathLength;
    private float tailPathSize;
    #endregion

    private void Awake(){
        Clear();
    }

    #region Rendering Snakes
    private void Update() {
        // Draws when forced, or when the head has a parent that is respawned, leaving and not
        // empty, and the tail has at least one point, which RenderSnake needs for tail[0].
        if (render || (head != null && head.Parent != null && head.Parent.Respawned && head.Parent.Leave && !head.Parent.IsEmpty()
            && tail.Count > 0)) {
            RenderSnake();
        } else {
            // Otherwise the line is emptied so nothing stays visible.
            tailRenderer.SetVertexCount(0);
            allPointsToDraw.Clear();
            tailRenderer.SetPositions(allPointsToDraw.ToArray());
        }
    }

    //Renders the snake using a LineRenderer
    private void RenderSnake(){
        /*
         * LineRenderer: Para que la cabeza pueda estar al final de su movimiento y poder
         * renderizar la serpiente con Bezier Curves, se calcula la cabeza primero y se
         * calcula la primera curva que une la cabeza con el tail.
         * Luego para cada segemento del LineRenderer se realiza una interpolacion con 3
         * puntos de control.
         * Para manejar la cabeza se guarda la posicion anterior y se calcula la diferencia
         * con la actual. Si esta es muy grande, algo extraño ha ocurrido en la red y la
         * distancia es igual a cero, para evitar problemas visuales con el LineRenderer.
         */
        allPointsToDraw.Clear();
        float z = head.transform.position.z - Z_POS_FACTOR * head.transform.position.z;

        float t = 0, d = SEGMENTS_PER_CURVE;
        int tailSize = tail.Count;
        ComputeHeadNode();
        for (int seg = 0; seg <= SEGMENTS_PER_CURVE; seg++) {
            // With d = 10, t runs 0, 1/11 and so on up to 10/11 (about 0.91), so each curve adds
            // 11 points and stops short of its end node, where the next curve starts.
            t = (seg == 0) ? 0 : seg / (d + 1);
            Vector3 p = ComputeCubicBezierPoint(t, headNode.node, headNode.rightPoint, tail[0].rightPoint, tail[0].node);
            p.z = z;
            allPointsToDraw.Add(p);
        }
        for (int i = 0; i < tailSize - 1; i++) {
            for (int seg = 0; seg <= SEGMENTS_PER_CURVE; seg++) {
                t = (seg == 0) ? 0 : seg / (d + 1);
                // Joins consecutive tail points, using the left handle of the nearer point and the
                // right handle of the farther one.
                Vector3 p = ComputeCubicBezierPoint(t, tail[i].node, tail[i].leftPoint, tail[i + 1].rightPoint, tail[i + 1].node);
                p.z = z;
                allPointsToDraw.Add(p);
            }
        }

        //Tail special case
        bool foodRemoved = tailDir != Vector3.zero;
        // tailDir is set only in RemoveLastNodeFromTail and reset by Clear, so this segment is
        // drawn only after a removal.
        if (foodRemoved) {
            // Shrinks by velocity per second; velocity 5 over 0.1 s takes 0.5 off, clamped at 0.
            tailPathLength -= velocity * Time.deltaTime;
            if (tailPathLength < 0) tailPathLength = 0;
            float tailT = tailPathLength / tailPathSize;
            for (int seg = 0; seg <= SEGMENTS_PER_CURVE; seg++) {
                t = (seg == 0) ? 0 : seg / (d + 1);
                // Only the part with t up to tailT is drawn; if 3 of 6 units remain, tailT is 0.5
                // and samples 0 to 5 are kept.
                if (t > tailT) {
                    break;
                }
                Vector3 p = ComputeCubicBezierPoint(t, tail[tailSize - 1].node, tail[tailSize - 1].leftPoint,
                    tailNode.rightPoint, tailNode.node);
                p.z = z;
                allPointsToDraw.Add(p);
            }
        }

        tailRenderer.SetVertexCount(allPointsToDraw.Count);
        tailRenderer.SetPositions(allPointsToDraw.ToArray());
    }
    #endregion

    public void Create(int headDotId, SnakeNode[] tailNodes){
        // Resets all state first, so a reused Snake starts from an empty tail.
        Clear();
        this.headId = headDotId;
        // The head must be set before GenerateSnakePoint runs, since it reads the head's z.
        this.head = GameManager.GM.dots.GetDot(headDotId);

        for (int i = 0; i < tailNodes.Length; i++) {
            tail.Add(GenerateSnakePoint(tailNodes[i]));
        }

        MakeRender();
    }

    #region "Snake Movement"
    /// <summary>
    /// Removes the last node from the tail and keeps it as the
    /// shrinking end segment in the sweep direction
    /// </summary>
    /// <param name="headDotId">Head dot id.</param>
    public void RemoveLastNodeFromTail(int headDotId){
        if(this.head == null){
            this.headId = headDotId;
            this.head = GameManager.GM.dots.GetDot(headDotId);
        }
        // Needs at least two tail points, because the one before the last gives the segment's
        // direction and length.
        int indexLastNode = tail.Count - 1;
        tailNode.node = tail[indexLastNode].node;
        tailNode.leftPoint = tail[indexLastNode].leftPoint;
        tailNode.rightPoint = tail[indexLastNode].rightPoint;
        tailDir = (tail[indexLastNode - 1].node - tailNode.node).normalized;
        tailPathLength = (tail[indexLastNode - 1].node - tailNode.node).magnitude;
        // The starting length is kept so RenderSnake can work out the fraction still left.
        tailPathSize = tailPathLength;

        tail.RemoveAt(indexLastNode);
        MakeRender();
    }

    /// <summary>
    /// Adds a point at the front of the tail
    /// </summary>
    /// <param name="firstTailNode">First tail node.</param>
    public void InsertFirstNodeToTail(int headDotId, SnakeNode firstTailNode){
        if (this.head == null) {
            this.headId = headDotId;
            this.head = GameManager.GM.dots.GetDot(headDotId);
        }
        // Restarts the head path measure so the head curve's handles grow from zero again.
        this.lastHeadPos = this.head.transform.position;
        this.headPathLength = 0;
        tail.Insert(0, GenerateSnakePoint(firstTailNode));
        Vector3 d = tail[0].leftPoint - tail[0].node;
        // Mirrors the left handle through the node, with the same length and the opposite
        // direction, so the curve stays smooth there.
        tail[0].rightPoint = tail[0].node - d.normalized * d.magnitude;
        MakeRender();
    }

    /// <summary>
    /// Updates the points Z value to avoid floating errors.
    /// </summary>
    public void UpdateLocalSnake() {
        float z = head.transform.position.z;
        for (int i = 0; i < tail.Count; i++) {
            Vector3 p = tail[i].node;
            // Reapplies the 0.9 z factor using the head's current z.
            tail[i].node.Set(p.x, p.y, z - Z_POS_FACTOR * z);
        }

        // Only for the first snake to become local: resets the head path and mirrors the front
        // handle, as InsertFirstNodeToTail does.
        if (GameManager.GM.LocalSnake == null) {
            this.lastHeadPos = head.transform.position;
            this.headPathLength = 0;
            Vector3 d = tail[0].leftPoint - tail[0].node;
            tail[0].rightPoint = tail[0].node - d.normalized * d.magnitude;
        }
        GameManager.GM.LocalSnake = this;
        MakeRender();
    }
    #endregion

    #region "Rendering/Sweep Methods"
    private void MakeRender(){
        // A head radius of 1 gives a width of 0.66 * 2 = 1.32.
        float tailWidth = WIDTH_FACTOR * ObjectDotUtils.GetRadius(head) * 2;
        tailRenderer.SetWidth(tailWidth, tailWidth);
        if(head.Parent != null){
            tailRenderer.material.color = head.Parent.DotColor;
        }
    }

    public void StartDieAnimation(){
        //Makes the snake change its color to make clear to the player that it is the snake that killed him
        iTween.ColorTo(this.tailRenderer.gameObject, 
                       new Color(0.43137255f, 0.43529412f, 0.18431373f), 
                       2.5f);
    }

    #endregion

    /// <summary>
    /// Also runs from Awake, so tailRenderer must already be assigned in the inspector.
    /// </summary>
    public void Clear(){
        headId = -1;
        mass = 0;
        velocity = 0;
        tailDir = Vector3.zero;
        tailNode = new SnakePoint();
        headNode = new SnakePoint();
        head = null;
        lastHeadPos = Vector3.zero;
        headPathLength = 0;
        tailPathLength = 0;
        tailPathSize = 0;
        render = false;
        if (tail != null) tail.Clear();
        if (allPointsToDraw != null) allPointsToDraw.Clear();
        tailRenderer.SetVertexCount(0);
        tailRenderer.SetPositions(allPointsToDraw.ToArray());
    }

    private void OnDisable() {
        Clear();
    }

    #region "Utility Functions"
    private SnakePoint GenerateSnakePoint(SnakeNode tailNode){
        SnakePoint p = new SnakePoint();
        p.node.x = tailNode.x;
        p.node.y = tailNode.y;
        // The node and both handles share the head's z scaled by 0.9, so all points lie in one
        // plane.
        p.node.z = head.transform.position.z - Z_POS_FACTOR * head.transform.position.z;
        p.leftPoint.x = tailNode.leftControlX;
        p.leftPoint.y = tailNode.leftControlY;
        p.leftPoint.z = p.node.z;
        p.rightPoint.x = tailNode.rightControlX;
        p.rightPoint.y = tailNode.rightControlY;
        p.rightPoint.z = p.node.z;
        return p;
    }

    private Vector3 ComputeCubicBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3){
        float u, tt, uu, uuu, ttt;
        tt = t * t;
        ttt = tt * t;
        u = 1.0f - t;
        uu = u * u;
        uuu = uu * u;

        // Bernstein form: t = 0 returns p0 and t = 1 returns p3, while p1 and p2 pull the curve
        // between them.
        return (uuu * p0) + (3 * uu * t * p1) + (3 * u * tt * p2) + ttt * p3;
    }

    private void ComputeHeadNode(){
        if(render){
            return;
        }
        Vector3 pos = head.transform.position;
        float localDif = (pos - lastHeadPos).magnitude;
        // A jump of more than 10 units in one frame adds nothing to the path length.
        if (localDif > 10f) {
            localDif = 0;
        }
        headPathLength += localDif;
        lastHeadPos = pos;
        // The head node sits 1.2 units ahead of the head along its local direction.
        headNode.node = pos + (head.LocalDir.normalized * 1.2f);
        // Both handles of the head curve are half the path length; after 4 units of travel each is
        // 2 units long, one behind the head and one beyond tail[0], opposite its left handle.
        headNode.rightPoint = pos - head.LocalDir.normalized * headPathLength * 0.5f;
        tail[0].rightPoint = tail[0].node - (tail[0].leftPoint - tail[0].node).normalized * headPathLength * 0.5f;
    }
    #endregion

    #region "Utility Getter and Setters"
    public int HeadId {
        get {
            return headId;
        }
    }
    public ObjectDot Head {
        get {
            return head;
        }
    }
    public float Mass {
        get {
            return mass;
        }
        set {
            this.mass = value;
        }
    }
    public float Velocity {
        get {
            return velocity;
        }
        set {
            this.velocity = value;
        }
    }
    public bool Render {
        get {
            return render;
        }
        set {
            render = value;
        }
    }
    #endregion
}
