/*
 * Walks a character through a pathing graph to each object in its queue, turning and animating it
 * on the way. AddToQueue starts ProcessQueue when the first item is added and the human isn't
 * frozen. ProcessQueue asks the graph for a path from the current vertex, or from a temporary
 * vertex split into the current edge. Update then moves the human along that path edge by edge
 * each frame. At the end, DestinationReached interacts with the dequeued object and moves on to
 * the next one. The direction property maps motion to one of four quadrant facings and drives a
 * smooth rotation that may briefly halt walking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HH_Human : MonoBehaviour {

    /// <summary>
    /// Where the human stands: a vertex when stopped on one, an edge while between vertices.
    /// Several methods branch on its exact runtime type, so it must be set, by StartingVertex or
    /// TeleportToVertex, before any queue processing.
    /// </summary>
    protected HH_PathingUnit currentPathingUnit;
    /// <summary>
    /// Null means no route; Update only moves the human while this is non-null and its list is
    /// non-empty.
    /// </summary>
    public HH_Path currentPath;
    /// <summary>
    /// The vertex currently walked toward. It is reset to null whenever a new path is set, which
    /// makes Update fetch the first edge again.
    /// </summary>
    protected HH_PathingVertex nextPathingVertex;


    private HH_PathingEdge _currentPathingEdge;

    protected bool frozen;

    /// <summary>
    /// The head is the current target and stays queued until it is reached: ProcessQueue only
    /// peeks, and DestinationReached dequeues.
    /// </summary>
    protected Queue<HH_InteractiveObject> objectsQueue = new Queue<HH_InteractiveObject>();

    /// <summary>
    /// The setter does nothing when the edge is unchanged, so animations and escalator occupancy
    /// are only touched on a real change.
    /// </summary>
    protected HH_PathingEdge currentPathingEdge
    {
        get {
            return _currentPathingEdge;
        }

        set {
            if (_currentPathingEdge == value) {
                return;
            }

            // An escalator releases the human on any change of edge, to another edge or to null.
            if (_currentPathingEdge && _currentPathingEdge.isEscalator) {
                _currentPathingEdge.HumanOn(false);
            }

            _currentPathingEdge = value;

            // Setting null only releases any escalator and leaves the current animation playing.
            if ( _currentPathingEdge != null ) {
                if (_currentPathingEdge.isEscalator) {
                    PlayAnimation(HH_Constants.AnimationIdle);
                    _currentPathingEdge.HumanOn(true);
                } else {
                    PlayAnimation(HH_Constants.AnimationWalk);
                }
            }
        }
    }

    /*
     *  Directions
     *  You should use only direction property of human to change anything! Only inside 
     * of property setter you can change _direction variable
     */
    public enum Direction
    {
        TopRight = 0,
        BottomRight = 1,
        BottomLeft = 2,
        TopLeft = 3,
        Forward = 4,
        DoctorWaiting = 5
    }

    /// <summary>
    /// Serialized backing field for direction.
    /// </summary>
    [SerializeField] protected Direction _direction = Direction.Forward;

    public virtual Direction direction {
        get {
            return _direction;
        }

        set {
            if (_direction == value) {
                return;
            }
            _direction = value;
            // Example: a 180° turn stores 180 here. If the edge is longer than Speed × 0.2 (7
            // units at speed 35), the human halts while turning. The value is then divided to
            // 900°/s, so the turn takes about rotationTime.
            targetSmoothRotation = Quaternion.Euler(HH_HumanDirections.Instance.GetDirection(_direction));
            // Holds the angle in degrees for now; it becomes degrees per second after the division
            // below.
            currentRotationSpeed = Quaternion.Angle(RotationAnchor.rotation, targetSmoothRotation);
            if (currentRotationSpeed > 120f && currentPathingEdge != null &&
                currentPathingEdge.Length > Speed * rotationTime) {
                //Human tries to rotate too fast
                needStayToRotate = true;
            } else {
                needStayToRotate = false;
            }
            currentRotationSpeed = currentRotationSpeed / rotationTime;
        }
    }

    public HH_PathingVertex StartingVertex;

    protected Transform RotationAnchor;

    protected Quaternion targetSmoothRotation;
    private float currentRotationSpeed;
    /// <summary>
    /// Seconds a change of facing is meant to take; it also sets the look-ahead distance in
    /// MoveHumanOnVector.
    /// </summary>
    private float rotationTime = 0.2f;
    /// <summary>
    /// While true, MoveHumanOnVector does not advance the position; RotateSmoothly clears it once
    /// the turn is within 45°.
    /// </summary>
    private bool needStayToRotate;

    public void RotateInstantly() {
        RotationAnchor.rotation = targetSmoothRotation;
    }

    protected void RotateSmoothly() {
        // Turns at most currentRotationSpeed × deltaTime degrees this frame, so the turn ends on
        // the target without overshooting.
        RotationAnchor.rotation = Quaternion.RotateTowards(RotationAnchor.rotation, targetSmoothRotation,
                                                           currentRotationSpeed * Time.deltaTime);
        if (needStayToRotate && Quaternion.Angle(RotationAnchor.rotation, targetSmoothRotation) < 45f) {
            needStayToRotate = false;
        }
    }

    protected void MoveHumanOnVector(Vector3 dPos) {
        if(float.IsNaN(dPos.x)) {
            //May appear when deltaPos = 0
            Debug.LogError("On zero division!");
            return;
        }

        // Facing is updated before moving, so a sharp turn set here already blocks this frame's
        // step.
        direction = GetDirection(dPos);
        if (!needStayToRotate) {
            transform.position += dPos;
        }

        float distToNextVertex = Vector2.Distance(transform.position, nextPathingVertex.position);
        // Look-ahead of half the distance covered in rotationTime (3.5 units at speed 35). Inside
        // it, the human starts turning toward the following edge before reaching the corner.
        if (distToNextVertex <= Speed * rotationTime / 2f) {
            //Helps to overcome some visual lags
            if (needStayToRotate) {

                transform.position += dPos;
            }
            // Null at the last vertex of the path, so the final approach keeps its current facing.
            HH_PathingVertex nextVertex = currentPath.GetNextAfterNextVertex();
            if (nextVertex == null) {
                return;
            }
            direction = GetDirection(nextVertex.position - nextPathingVertex.position);
        }
    }

    /// <summary>
    /// Escalator edges use the graph's fixed escalator speed. Other units use 35 × SpeedMultiplier
    /// × the global multiplier, e.g. 35 × 2 × 1.5 = 105. Each read also rescales the walk clip's
    /// playback speed to match.
    /// </summary>
    public virtual float Speed {
        get {
            float speed;
            // Exact type comparison, so only a unit whose runtime type is HH_PathingEdge counts as
            // an escalator here.
            if (currentPathingUnit.GetType() == typeof(HH_PathingEdge) &&
                ((HH_PathingEdge)currentPathingUnit).isEscalator) {
                speed = HH_PathingGraph.Instance.EscalatorSpeed;
            } else {
                speed = 35f * SpeedMultiplier * HH_GlobalModifiers.Instance.MovementSpeedMultiplier;
            }

            if (animation && animation[HH_Constants.AnimationWalk]) {
                animation[HH_Constants.AnimationWalk].speed = speed * HH_Constants.SpeedOfAnimationWalk;
            }
            return speed;
        }

    }
    public float SpeedMultiplier = 1f;


    /// <summary>
    /// Hides the inherited Component.animation; found among children in Awake and may be null, so
    /// uses are guarded.
    /// </summary>
    protected new Animation animation;
    protected string currentAnimation;


	// Use this for initialization
    protected virtual void Awake () {
        RotationAnchor = transform;
        animation = GetComponentInChildren<Animation>();
	    if(animation) {
            PlayAnimation(HH_Constants.AnimationIdle);
	    }
        // Includes inactive children. Each collider without a Rigidbody gets a kinematic one
        // without gravity, so physics never moves it but Unity can still report its contacts.
        Collider[] colliders = GetComponentsInChildren<Collider>(true);

	    foreach (Collider col in colliders)
	    {
            if (col.gameObject.GetComponent<Rigidbody>() == null)
                {
                    Rigidbody rb = col.gameObject.AddComponent<Rigidbody>();
                    rb.useGravity = false;
                    rb.isKinematic = true;
                }
	    }
	}

    /// <summary>
    /// Places the human on StartingVertex if one is assigned, then snaps the facing without the
    /// smooth turn.
    /// </summary>
    protected virtual void Start() {
        if (StartingVertex) {
            currentPathingUnit = StartingVertex;
            transform.position = StartingVertex.position;
        }

        RotationAnchor.localEulerAngles = HH_HumanDirections.Instance.GetDirection(direction);
    }



    /// <summary>
    /// Moves without a path and faces forward idle; the base version always returns true.
    /// </summary>
    public virtual bool TeleportToVertex(HH_PathingVertex vertex) {
        currentPathingUnit = vertex;
        transform.position = vertex.position;
        AssumeNeutralDirection();
        return true;
    }


    /// <summary>
    /// Per-frame displacement computed in Update and passed to MoveHumanOnVector.
    /// </summary>
    private Vector3 dPos;

    public virtual void AddToQueue(HH_InteractiveObject obj) {
        // The object is dropped silently when the queue is full or the tutorial limit is hit; a
        // tutorial limit of 0 or less means no limit.
        if (objectsQueue.Count == HH_Constants.MaximumActionQueueSize) {
            return;
        }
        if (HH_TutorialController.maximumQueueLength > 0 && 
                objectsQueue.Count >= HH_TutorialController.maximumQueueLength) {
            return;
        }

        objectsQueue.Enqueue(obj);

        // Only the first item starts processing; later items wait until DestinationReached calls
        // ProcessQueue again.
        if (objectsQueue.Count == 1 && !frozen) {
            ProcessQueue();
        }

    }

    protected void ProcessQueue() {
        // An empty queue only clears leftover temporary graph units.
        if (objectsQueue.Count == 0) {
            HH_PathingGraph.Instance.ClearTemporaryUnits();
            return;
        }
        HH_InteractiveObject obj = objectsQueue.Peek();
        // An item without a vertex is dropped, and processing stops until ProcessQueue is called
        // again.
        if (obj.AssociatedVertex == null) {
            UnityEngine.Debug.LogError("No vertex associated!");
            Dequeue();
            return;
        }
        HH_PathingVertex startVertex;
        // Mid-edge, a temporary vertex at the current position becomes the start, so the path can
        // begin where the human actually is.
        if (currentPathingUnit.GetType() == typeof(HH_PathingEdge)) {
            startVertex = CreateTemporaryVertex((HH_PathingEdge)currentPathingUnit);
        } else {
            startVertex = (HH_PathingVertex)currentPathingUnit;
            if (startVertex == obj.AssociatedVertex) {
                //We have already arrived.
                DestinationReached();
                return;
            }
        }
        GoToVertex(startVertex, obj.AssociatedVertex);

        // Temporary units are removed from the graph right after the path is calculated.
        HH_PathingGraph.Instance.ClearTemporaryUnits();
    }

    protected void GoToVertex(HH_PathingVertex start, HH_PathingVertex finish, bool specialPriority = false) {
        // Riders on an escalator keep the idle pose set by the currentPathingEdge setter.
        if (!currentPathingEdge || !currentPathingEdge.isEscalator) {
            PlayAnimation(HH_Constants.AnimationWalk);
        }

        currentPath = HH_PathingGraph.Instance.CalculatePath(start, finish, false, specialPriority);
        // Nulling the edge releases any escalator through the setter and makes Update choose the
        // first edge of the new path.
        currentPathingEdge = null;
        nextPathingVertex = null;

    }

    protected virtual HH_InteractiveObject Dequeue() {
        return objectsQueue.Dequeue();
    }

    /// <summary>
    /// Drops all targets. If the current unit does not allow stopping, the human walks to the
    /// closest passable place; otherwise it faces forward and idles.
    /// </summary>
    public virtual void ClearQueue() {
        objectsQueue.Clear();
        currentPath = null;
        if (!currentPathingUnit.CanStopHere()) {
            HH_PathingVertex start;
            if (currentPathingUnit.GetType() == typeof(HH_PathingEdge)) {
                start = CreateTemporaryVertex((HH_PathingEdge)currentPathingUnit);
            } else {
                start = (HH_PathingVertex)currentPathingUnit;
            }
            currentPath = HH_PathingGraph.Instance.PathToClosestPassable(start);
            currentPathingEdge = null;
            nextPathingVertex = null;
            HH_PathingGraph.Instance.ClearTemporaryUnits();
        } else {
            AssumeNeutralDirection();
        }
    }

    /// <summary>
    /// Splits the edge at the human's position into a temporary vertex and two halves. Each half
    /// copies the edge's flags and recomputes its escalator start and finish from
    /// EscalatorFrom1To2.
    /// </summary>
    protected HH_PathingVertex CreateTemporaryVertex(HH_PathingEdge edge) {
        HH_PathingVertex temp = new GameObject("TempVertex", typeof(HH_PathingVertex)).GetComponent<HH_PathingVertex>();
        temp.canStopHere = edge.CanStopHere();
        temp.transform.position = transform.position;

        HH_PathingEdge temp1 = new GameObject("TempEdge1", typeof(HH_PathingEdge)).GetComponent<HH_PathingEdge>();
        temp1.Vertex1 = edge.Vertex1;
        temp1.Vertex2 = temp;

        HH_PathingEdge temp2 = new GameObject("TempEdge2", typeof(HH_PathingEdge)).GetComponent<HH_PathingEdge>();
        temp2.Vertex1 = temp;
        temp2.Vertex2 = edge.Vertex2;

        temp1.canStopHere = edge.canStopHere;
        temp2.canStopHere = edge.canStopHere;

        temp1.isEscalator = edge.isEscalator;
        temp2.isEscalator = edge.isEscalator;

        temp1.escalatorDirection = edge.escalatorDirection;
        temp2.escalatorDirection = edge.escalatorDirection;

        temp1.EscalatorFrom1To2 = edge.EscalatorFrom1To2;
        temp2.EscalatorFrom1To2 = edge.EscalatorFrom1To2;

        temp1.EscalatorStartVertex = temp1.EscalatorFrom1To2 ? temp1.Vertex1 : temp1.Vertex2;
        temp1.EscalatorFinishVertex = temp1.EscalatorFrom1To2 ? temp1.Vertex2 : temp1.Vertex1;

        temp2.EscalatorStartVertex = temp2.EscalatorFrom1To2 ? temp2.Vertex1 : temp2.Vertex2;
        temp2.EscalatorFinishVertex = temp2.EscalatorFrom1To2 ? temp2.Vertex2 : temp2.Vertex1;

        HH_PathingGraph.Instance.AddTemporaryVertex(temp);
        // On an escalator only the half leading to the edge's next vertex is registered, so a path
        // can only continue the way the escalator runs. For example, if the next vertex is
        // Vertex1, temp1 (Vertex1 to temp) is kept and temp2 is destroyed.
        if (edge.isEscalator) {
            if (edge.ReturnNextVertex() == edge.Vertex1) {
                HH_PathingGraph.Instance.AddTemporaryEdge(temp1);
                Destroy(temp2.gameObject);
            } else {
                HH_PathingGraph.Instance.AddTemporaryEdge(temp2);
                Destroy(temp1.gameObject);
            }
        } else {
            HH_PathingGraph.Instance.AddTemporaryEdge(temp1);
            HH_PathingGraph.Instance.AddTemporaryEdge(temp2);
        }
        return temp;
    }





    protected virtual void Update () {
        if (animation && HH_GameController.Instance.UpgradeScreen()) {
            // Counts finished loops of the current clip. With normalizedTime 2.1 and 1 cycle
            // counted, 2.1 − 1 ≥ 1, so the count becomes 2.
            if (animation[GetCurrentAnimation()].normalizedTime - animationCycles >= 1) {
                animationCycles++;
            }
            // After AnimationActCycles loops on the upgrade screen, the act variant of the clip
            // plays once.
            if (animationCycles == HH_Constants.AnimationActCycles) {
                PlayActAnimation();
            }
        }

        if (!frozen && currentPath != null && currentPath.list.Count > 0) {

            // Choosing an edge: mid-path the path supplies it. Standing on a vertex, the graph is
            // searched for the edge to the next vertex. Otherwise the human is already on an edge
            // and keeps it.
            if (currentPathingEdge == null) {
                HH_PathingVertex newNextVertex = currentPath.GetNextVertex();
                if (newNextVertex == null) {
                    Debug.Log("shit");
                }
                if (nextPathingVertex != null) {
                    currentPathingEdge = currentPath.GetNextEdge();
                }
                else if (currentPathingUnit.GetType() == typeof(HH_PathingVertex)) {
                    HH_PathingEdge nextEdge =
                        HH_PathingGraph.Instance.GetPathingEdge((HH_PathingVertex) currentPathingUnit, newNextVertex);
                    if (nextEdge != null) {
                        currentPathingEdge = nextEdge;
                    }
                    else {
                        Debug.LogError("Couldn't find edge for " + newNextVertex.name + " and " +
                                   ((HH_PathingVertex) currentPathingUnit).name);
                    }
                } else {
                    currentPathingEdge = (HH_PathingEdge) currentPathingUnit;
                }
                nextPathingVertex = newNextVertex;
            }

            // The edge's other end, i.e. the vertex the human is coming from; distance walked is
            // measured from it.
            HH_PathingVertex currentRelativeVertex = currentPathingEdge.Vertex1 == nextPathingVertex ?
                currentPathingEdge.Vertex2 : currentPathingEdge.Vertex1;

            
            // Distance in the x–y plane only; z is ignored. The step has planar length Speed ×
            // deltaTime, e.g. 35 × 0.02 = 0.7 units. At zero distance the step is a zero vector.
            var planarDistance = Mathf.Sqrt((Mathf.Pow(nextPathingVertex.position.x - transform.position.x, 2) + Mathf.Pow(nextPathingVertex.position.y - transform.position.y, 2)));
            dPos = (planarDistance != 0) ? (nextPathingVertex.position - transform.position) * Speed * Time.deltaTime / planarDistance : Vector3.zero;
            MoveHumanOnVector(dPos);

            float distance = Vector2.Distance(transform.position, currentRelativeVertex.position);
            
            // Landing exactly on the edge length counts as arriving without snapping the position.
            if (distance == currentPathingEdge.Length) {
                Debug.Log("distance == currentPathingEdge.Length");
                currentPathingUnit = nextPathingVertex;
                OnNextVertex(nextPathingVertex);
                nextPathingVertex = currentPath.GetNextVertex();
                if (nextPathingVertex == null) {
                    DestinationReached();
                }
                else {
                    currentPathingEdge = currentPath.GetNextEdge();
                    Debug.Log(transform.name + " currentPathingEdge=" + currentPathingEdge.gameObject.name);
                }
            }
            else if (distance > currentPathingEdge.Length) {
                transform.position = nextPathingVertex.position;
                currentPathingUnit = nextPathingVertex;
                currentRelativeVertex = nextPathingVertex;
                OnNextVertex(nextPathingVertex);
                nextPathingVertex = currentPath.GetNextVertex();
                if (nextPathingVertex == null) {
                    DestinationReached();
                }
                else {
                    float restDistance = distance - currentPathingEdge.Length;
                    currentPathingEdge = currentPath.GetNextEdge();
                    currentPathingUnit = currentPathingEdge;

                    // The leftover is scaled by the edge's 3D length over its planar length, so
                    // the planar advance equals the leftover. Example: planar 3 and height 4 give
                    // 5/3; a leftover of 0.6 moves 1.0 in 3D, which is 0.6 in the plane.
                    dPos = (nextPathingVertex.position - transform.position).normalized *
                                  restDistance *
                                  Mathf.Sqrt((Mathf.Pow(currentRelativeVertex.position.x - nextPathingVertex.position.x, 2)
                                              + Mathf.Pow(currentRelativeVertex.position.y - nextPathingVertex.position.y, 2)
                                              + Mathf.Pow(currentRelativeVertex.position.z - nextPathingVertex.position.z, 2))
                                             /
                                             (Mathf.Pow(currentRelativeVertex.position.x - nextPathingVertex.position.x, 2)
                                              + Mathf.Pow(currentRelativeVertex.position.y - nextPathingVertex.position.y, 2)));
                    MoveHumanOnVector(dPos);
                }
            } else {
                // Still between vertices, so the human's unit is the edge.
                currentPathingUnit = currentPathingEdge;
            }
        }


        // Runs every frame, even when frozen or without a path, so pending turns always finish.
        RotateSmoothly();
    }

    /// <summary>
    /// Hook called on each vertex reached while walking; the base version does nothing.
    /// </summary>
    protected virtual void OnNextVertex(HH_PathingVertex vertex) {

    }

    /// <summary>
    /// Picks a facing from the signs of x and y; a zero component counts as positive, so (0, −1)
    /// gives BottomRight and (−2, 0) gives TopLeft. A zero x–y vector keeps the current facing;
    /// this never returns Forward or DoctorWaiting.
    /// </summary>
    protected Direction GetDirection(Vector3 deltaPosition) {
        if (deltaPosition.x == 0 && deltaPosition.y == 0) {
            return direction;
        }
        Direction result;
        if (deltaPosition.x >= 0) {
            if (deltaPosition.y >= 0) {
                result = Direction.TopRight;
            } else {
                result = Direction.BottomRight;
            }
        } else if (deltaPosition.y >= 0) {
            result = Direction.TopLeft;
        } else {
            result = Direction.BottomLeft;
        }
        return result;
    }

    /// <summary>
    /// You may use this method to reset human direction to initial value
    /// </summary>
    /// <param name="withAnimation">Should the human play "Idle" animation</param>
    public virtual void AssumeNeutralDirection(bool withAnimation = true) {
        if (frozen) {
            //If human is frozen, he should keep his direction
            return;
        }
        direction = Direction.Forward;
        if (withAnimation) {
            PlayAnimation(HH_Constants.AnimationIdle);
        }
    }

    public virtual void PlayAnimation(string animationName, string emotionName = "", bool blend = false) {
        // Repeating the current name is ignored, so calls every frame do not restart the
        // crossfade.
        if (currentAnimation == animationName) {
            return;
        }
        // Recorded even without an Animation component, so later comparisons still hold.
        currentAnimation = animationName;
        if (animation) {
            if (blend) {
                animation.Blend(animationName);
            } else {
                animation.CrossFade(animationName);
            }
        }

        // Restarts the act-animation loop count for the new clip.
        animationCycles = 0;
        
    }

    protected int animationCycles = 0;

    protected virtual string GetCurrentAnimation() {
        return currentAnimation;
    }

    protected void PlayActAnimation() {
        string animationName = GetCurrentAnimation();
        // The act clip's name is the current clip's name plus "_" and the act suffix.
        animationName = animationName + "_" + HH_Constants.AnimationActSuffix;
        if (animation[animationName]) {
            // The act clip plays once, then the base clip is queued to resume.
            animation.Play(animationName);
            animation.PlayQueued((GetCurrentAnimation()));


        }
        // Reset even when no act clip exists, so the next attempt comes after another full count.
        animationCycles = 0;
    }


    protected virtual void DestinationReached() {
        currentPath = null;
        bool continueQueueProcessing = true;
        // If targets remain, the head is the object just reached; Interact's result decides
        // whether processing continues.
        if (objectsQueue.Count > 0) {
            // Before the last target, the walk clip is rewound and stopped.
            if (objectsQueue.Count == 1 && (animation != null)) {
                animation.Rewind(HH_Constants.AnimationWalk);
                animation.Stop(HH_Constants.AnimationWalk);
            }
            continueQueueProcessing = Interact(Dequeue());
        } else {
            AssumeNeutralDirection();
        }
        if (continueQueueProcessing) {
            // With an empty queue this only clears temporary graph units.
            ProcessQueue();
        }
    }

    /// <summary>
    /// Calls when interactive object is reached
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Whether you want to keep interacting with objects in queue</returns>
    protected virtual bool Interact(HH_InteractiveObject obj) {
        // The base version always continues with the next queued object.
        return true;
    }
}
