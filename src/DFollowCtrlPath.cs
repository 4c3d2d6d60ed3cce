using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Controller class for a gameObject that can "drag" and "follow" the control Path , also has some plain moving options and current position/rotation of the controller path.
/// </summary>
[AddComponentMenu("D Utilities/Editable Path/Path Follow Control")]
public class DFollowCtrlPath : MonoBehaviour
{
    /// <summary>
    /// Movement Type of the Path Control
    /// </summary>
    public enum PathType
    {
        once,
        loop,
        pingpong
    }

    /// <summary>
    /// The bezier Path to follow
    /// </summary>
    public DBezierPath pathObj;
    /// <summary>
    /// The object to move
    /// </summary>
    public Transform followerObj;

    /// <summary>
    /// Set to true to enable move following the path's Rotatio Node
    /// </summary>
    public bool rotationFollow = true;

    /// <summary>
    /// Movement Type of the Path Control
    /// </summary>
    public PathType moveType;

    /// <summary>
    /// Set to true to move forward, false to move backward in the Nodes array
    /// </summary>
    public bool forward = true;

    /// <summary>
    /// The normal speed.
    /// </summary>
    public float normalSpeed = 1;

    /// <summary>
    /// The current speed path.
    /// </summary>
    public float speed = 2;

    /// <summary>
    /// The Color of the debug gizmos in the editor
    /// </summary>
    public Color gizmoCol = new Color(1f, 1f, 0.5f, 1f);

    /// <summary>
    /// The Ray length of the debug gizmos in the editor.
    /// </summary>
    public float gizmoRayLength = 5f;

    /// <summary>
    /// The initial distance path position (the index of a node in the path).
    /// </summary>
    public float initialPathPos;

    //private variables
    private int index;
    private bool isReturning;
    private bool play;
    private bool goRun;
    private bool aferRun;
    private bool stopRun;
    private int targetAccNode;
    private bool oldForward;
    private float oldSpeed;
    private int movAcIx = 0, movAcIxNext;
    private float movTime;
    private float accLerp;
    private float pathPos;
    private float bigLerp;
    private int lastOverAccNode;
    private bool onAccNode;
    private Vector3 currPosition;
    private Quaternion currRotation;

    /// <summary>
    /// You can use this to have Smooth movement in the path. 0 = instant movement. try a value of 6
    /// </summary>
    public float smoothMove;

    /// <summary>
    /// you can use this to have Smooth rotation in the path. 0 = instant rotation. try a value of 6
    /// </summary>
    public float smoothRot;

    /// <summary>
    /// use this property to know if the object is over a Accuracy Node. set in false at your frame update to know when reach it
    /// </summary>
    public bool onAccNodeFlag;

    /// <summary>
    /// Gets the last Accuracy node.
    /// </summary>
    /// <value>The last Aaccuracy node index.</value>
    public int LastAccurNode
    {
        get { return lastOverAccNode; }
    }

    /// <summary>
    /// Gets the last node or index.
    /// </summary>
    /// <value>The last node index (without path resolution values).</value>
    public int LastNode
    {
        get { return lastOverAccNode / pathObj.pathResol; }
    }

    /// <summary>
    /// Gets the current distance path position (corresponds to the node index and acc node´s index). <example>
    /// For Example, 4.68 the path position is 4 (Node index), it means that is going in between the node 4 and 5</example>
    /// </summary>
    /// <value>The current path position , corresponds to the node index </value>
    public float CurrPathPos
    {
        get { return pathPos; }
    }

    /// <summary>
    /// Gets the playing state.
    /// </summary>
    /// <value><c>true</c> if this instance is playing; otherwise, <c>false</c>.</value>
    public bool IsPlaying
    {
        get { return play; }
    }

    /// <summary>
    /// Gets the current Path position
    /// </summary>
    public Vector3 CurrPosition
    {
        get
        {
            return currPosition;
        }
    }

    /// <summary>
    /// Gets the current Path rotation
    /// </summary>
    public Quaternion CurrRotation
    {
        get
        {
            return currRotation;
        }
    }

    void Awake()
    {
        Reset();
        GoToNodeInstant(initialPathPos);
    }

    void OnDrawGizmos()
    {
        if (pathObj != null && followerObj != null)
        {
            if (!Application.isPlaying)
            {
                // In the editor the start position is clamped to the node count and previewed on
                // the follower every gizmo redraw.
                initialPathPos = Mathf.Clamp(initialPathPos, 0, pathObj.node.Length);
                GoToNodeInstant(initialPathPos);
                if (rotationFollow) FollowRotation(initialPathPos);
            }
            else
            {

            }

            Gizmos.color = gizmoCol;
            Gizmos.DrawLine(currPosition + currRotation * Vector3.up * 0.25f, currPosition - currRotation * Vector3.up * 0.25f);
            Gizmos.DrawLine(currPosition + currRotation * Vector3.right * 0.25f, currPosition - currRotation * Vector3.right * 0.25f);
            //Draw a Ray
            Gizmos.DrawLine(currPosition, currPosition + currRotation * Vector3.forward * gizmoRayLength);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (pathObj != null && followerObj != null)
        {
            if (play)
            {
                FollowMovement();
                if (rotationFollow) FollowRotation(pathPos);
            }
            FollowObj();
        }
    }

    /// <summary>
    /// Plays or Resume the Animation/ move Follow
    /// </summary>
    /// <param name="speed">The moving speed , if it is a negative value the moving speed will be the default moving speed. </param>
    public void Play(float speed = -1)
    {
        // Zero or negative speed selects normalSpeed.
        if (speed > 0)
        {
            this.speed = speed;
        }
        else
        {
            this.speed = normalSpeed;
        }
        play = true;
        goRun = false;
    }

    /// <summary>
    /// Resets the path position and Plays the Animation/ move Follow
    /// </summary>
    /// <param name="speed">Speed.</param>
    public void PlayFromBegin(float speed = -1)
    {
        if (speed > 0)
        {
            this.speed = speed;
        }
        else
        {
            this.speed = normalSpeed;
        }
        if (forward)
        {
            GoToNodeInstant(0);
        }
        else
        {
            // Positive infinity is clamped to the path end by GoToNodeInstant.
            GoToNodeInstant(float.PositiveInfinity);
        }
        play = true;
        goRun = false;
    }

    /// <summary>
    /// Stops the path movement , but do not reset the Path position
    /// </summary>
    public void Stop()
    {
        speed = normalSpeed;
        play = false;
        goRun = false;
    }

    /// <summary>
    /// Goes to the Bezier Node at the specified node index (might be the transform position and also the rotation, depends on internal parameters)
    /// </summary>
    /// <param name="targetPathPos">Node index + what ever between the next node</param>
    /// <param name="tempSpeed">Temporal speed.</param>
    /// <param name="stopAtArrive">If set to <c>true</c> stop when reach the Node.</param>
    public void GoToNode(float targetPathPos, float tempSpeed = 2, bool stopAtArrive = false)
    {
        int tempIndex = (int)targetPathPos;
        // Converts a node-based position to an accuracy-node index: with pathResol 4, 2.75 gives
        // 2*4 + (int)(4*0.75) = 11.
        int nodeIndex = (tempIndex * pathObj.pathResol) + (int)(pathObj.pathResol * (targetPathPos - tempIndex));
        targetAccNode = Mathf.Clamp(nodeIndex, 0, pathObj.nodeAccuracy.Length - 1);
        // Temporary speed is kept above zero; it is reset to normalSpeed when the target node is
        // reached.
        speed = Mathf.Clamp(tempSpeed, 0.001f, 100000);
        goRun = true;
        stopRun = stopAtArrive;
        play = true;
    }

    /// <summary>
    /// goes to the Bezier Node at the specified node index (might be the transform position and also the rotation, depends on internal parameters)
    /// </summary>
    /// <param name="targetPathPos">Node Index + what ever between the next node</param>
    public void GoToNodeInstant(float targetPathPos)
    {
        pathPos = Mathf.Clamp(targetPathPos, 0, pathObj.node.Length);
        // Called once to find the segment for the clamped position, so accLerp can be measured
        // from its start.
        PrepareForBegin();
        // Fraction inside the current accuracy segment: pathPos 2.375 with pathResol 4 gives
        // (2.375 - 9/4) * 4 = 0.5.
        accLerp = Mathf.Clamp((pathPos - ((float)movAcIx / pathObj.pathResol)) * pathObj.pathResol, 0, 1);
        // Called again so movTime is rebuilt from the new accLerp; the first call used the
        // previous accLerp.
        PrepareForBegin();
        currPosition = Vector3.Lerp(pathObj.nodeAccuracy[movAcIx], pathObj.nodeAccuracy[movAcIxNext], accLerp);
        followerObj.position = currPosition;
        if (rotationFollow)
            FollowRotation(pathPos);
    }

    /// <summary>
    /// Resets the controller of the path to the initial values
    /// </summary>
    public void Reset()
    {
        goRun = false;
        speed = normalSpeed;
        index = 0;
    }

    #region private functions
    private void FollowMovement()
    {
        // Only pingpong uses the returning flag; clearing it here keeps a switch of moveType from
        // reversing motion.
        if (moveType != PathType.pingpong) isReturning = false;
        // Clamp avoids a zero or negative speed, which would make totalTime infinite or negative.
        speed = Mathf.Clamp(speed, 0.001f, 1000);
        // A speed or direction change rebuilds the segment timing from pathPos; without this,
        // movTime would still be measured against the old speed.
        if (oldSpeed != speed || oldForward != forward)
        {
            PrepareForBegin();
        }
        oldSpeed = speed;
        oldForward = forward;
        movAcIx = index;

        if (movAcIx + 1 < pathObj.nodeAccuracy.Length) movAcIxNext = movAcIx + 1;
        else if (moveType == PathType.loop) movAcIxNext = 0;
        else movAcIxNext = movAcIx;

        // Floor on distance keeps totalTime above zero when two accuracy nodes coincide, so the
        // division below never yields NaN.
        float tDistance = Mathf.Clamp(pathObj.CalculateDistance(movAcIx, movAcIxNext), 0.00001f, float.PositiveInfinity);
        float totalTime = tDistance / speed;

        movTime += Time.deltaTime;

        onAccNode = false;
        // Segment finished; the arrival node depends on travel direction, which flips for the
        // return leg of pingpong.
        if (movTime >= totalTime)
        {
            onAccNode = true;
            onAccNodeFlag = true;
            if ((forward && !isReturning) || (!forward && isReturning)) lastOverAccNode = movAcIxNext;
            else lastOverAccNode = movAcIx;

            if (onAccNode)
            {
                if (goRun)
                {
                    // A GoToNode target is met only when an accuracy node is crossed exactly on
                    // it; a target skipped over keeps running.
                    if (lastOverAccNode == targetAccNode)
                    {
                        speed = normalSpeed;
                        if (stopRun)
                        {
                            play = false;
                        }
                        goRun = false;
                        // Makes the next PrepareForBegin start the segment from accLerp 0 after
                        // the temporary speed is dropped.
                        aferRun = true;
                    }
                }
                // Once mode stops at the end in the current direction instead of advancing.
                if (moveType == PathType.once)
                {
                    if ((forward && lastOverAccNode >= pathObj.nodeAccuracy.Length - 1) || (!forward && lastOverAccNode <= 0))
                    {
                        play = false;
                    }
                }
            }
            // Only advance when still playing, so a stop leaves the object on the node it reached.
            if (play)
            {
                movTime = 0;
                if (forward) NextNode();
                else PreviousNode();
                movAcIx = index;
                if (movAcIx + 1 < pathObj.nodeAccuracy.Length) movAcIxNext = movAcIx + 1;
                else if (moveType == PathType.loop) movAcIxNext = 0;
                else movAcIxNext = movAcIx;
            }

        }

        if ((forward && !isReturning) || (!forward && isReturning))
        {
            accLerp = movTime / totalTime;
        }
        else
        {
            // Backward or returning travel runs the segment from its end toward its start.
            accLerp = 1f - (movTime / totalTime);
        }
        accLerp = Mathf.Clamp(accLerp, 0, 1f);

        // Path position is node index plus fraction: with pathResol 4, acc node 9 and accLerp 0.5
        // gives 9/4 + 0.5/4 = 2.375, i.e. between nodes 2 and 3.
        pathPos = ((float)movAcIx / pathObj.pathResol) + (accLerp / pathObj.pathResol);

        currPosition = Vector3.Lerp(pathObj.nodeAccuracy[movAcIx], pathObj.nodeAccuracy[movAcIxNext], accLerp);
    }

    private void PrepareForBegin()
    {
        if (aferRun)
        {
            accLerp = 0;
            aferRun = false;
        }

        int tempIndex = (int)pathPos;
        // Same node-to-accuracy-node conversion as GoToNode; the result is clamped below so
        // positions past the end stay in range.
        int nodeIndex = (tempIndex * pathObj.pathResol) + (int)(pathObj.pathResol * (pathPos - tempIndex));

        movAcIx = Mathf.Clamp(nodeIndex, 0, pathObj.nodeAccuracy.Length - 1);

        if (movAcIx + 1 < pathObj.nodeAccuracy.Length) movAcIxNext = movAcIx + 1;
        else if (moveType == PathType.loop) movAcIxNext = 0;
        else
        {
            movAcIxNext = movAcIx;
            // At the last accuracy node on a non-loop path the segment is shifted back one so it
            // always spans two points; with a single accuracy node this yields -1.
            movAcIx = movAcIxNext - 1;
        }

        index = movAcIx;

        float dist = pathObj.CalculateDistance(movAcIx, movAcIxNext);
        float totalTime = dist / speed;

        // Restores elapsed time within the segment from accLerp, so a speed or direction change
        // keeps the object where it is instead of jumping.
        if ((forward && !isReturning) || (!forward && isReturning))
        {
            movTime = totalTime * (accLerp);
        }
        else
        {
            movTime = totalTime * (1f - accLerp);
        }
    }

    private void FollowRotation(float nodeIndex)
    {
        if (Application.isPlaying)
        {
            // In play mode the rotation follows pathPos, not the argument; the last rotation node
            // blends toward node 0.
            int minor = Mathf.Clamp((int)pathPos, 0, pathObj.rotaNode.Length - 1);
            int major;
            if (minor + 1 < pathObj.rotaNode.Length)
            {
                major = minor + 1;
            }
            else
            {
                major = 0;
            }
            // Fractional part of the path position, e.g. 2.375 gives 0.375 between rotation nodes
            // 2 and 3.
            bigLerp = Mathf.Repeat(pathPos, 1);
            currRotation = Quaternion.Lerp(Quaternion.Euler(pathObj.rotaNode[minor]), Quaternion.Euler(pathObj.rotaNode[major]), bigLerp);
        }
        else
        {
            int tempNodeIndex = (int)nodeIndex;
            tempNodeIndex = Mathf.Clamp(tempNodeIndex, 0, pathObj.rotaNode.Length - 1);
            if (tempNodeIndex + 1 < pathObj.rotaNode.Length)
            {
                currRotation = Quaternion.Lerp(Quaternion.Euler(pathObj.rotaNode[tempNodeIndex]), Quaternion.Euler(pathObj.rotaNode[tempNodeIndex + 1]), Mathf.Repeat(nodeIndex, 1));
            }
            else
            {
                currRotation = Quaternion.Lerp(Quaternion.Euler(pathObj.rotaNode[tempNodeIndex]), Quaternion.Euler(pathObj.rotaNode[0]), Mathf.Repeat(nodeIndex, 1));
            }
            followerObj.rotation = currRotation;
        }
    }

    private void PreviousNode()
    {
        if (moveType == PathType.loop)
        {
            index--;
            if (index < 0)
            {
                index = pathObj.nodeAccuracy.Length - 1;
            }
        }
        else if (moveType == PathType.pingpong)
        {
            if (isReturning)
            {
                index++;
                // Pingpong turns around one before the end, since each segment starts at index and
                // reaches index + 1.
                if (index >= pathObj.nodeAccuracy.Length - 1)
                {
                    index = pathObj.nodeAccuracy.Length - 2;
                    // The returning flag is set relative to direction, so backward pingpong
                    // reverses correctly at both ends.
                    isReturning = forward;
                }
            }
            else
            {
                index--;
                if (index < 0)
                {
                    index = 0;
                    isReturning = !forward;
                }
            }
        }
        else
        {
            index--;
            if (index < 0)
            {
                index = 0;
            }
        }
    }

    private void NextNode()
    {
        if (moveType == PathType.loop)
        {
            index++;
            if (index >= pathObj.nodeAccuracy.Length)
            {
                index = 0;
            }
        }
        else if (moveType == PathType.pingpong)
        {
            if (!isReturning)
            {
                index++;
                if (index >= pathObj.nodeAccuracy.Length - 1)
                {
                    index = pathObj.nodeAccuracy.Length - 2;
                    isReturning = true;
                }
            }
            else
            {
                index--;
                if (index < 0)
                {
                    index = 0;
                    isReturning = false;
                }
            }
        }
        else
        {
            index++;
            // Once mode holds the last segment start so index + 1 stays inside the array.
            if (index >= pathObj.nodeAccuracy.Length - 1)
            {
                index = pathObj.nodeAccuracy.Length - 2;
            }
        }
    }

    private void FollowObj()
    {
        if (smoothMove > 0)
        {
            // Exponential smoothing toward the path point; a factor of 6 at 60 fps moves 10% of
            // the gap each frame.
            followerObj.position = Vector3.Lerp(followerObj.position, currPosition, Time.deltaTime * smoothMove);
        }
        else
        {
            followerObj.position = currPosition;
        }
        if (smoothRot > 0)
        {
            if (rotationFollow)
                followerObj.rotation = Quaternion.Lerp(followerObj.rotation, currRotation, Time.deltaTime * smoothRot);
        }
        else
        {
            if (rotationFollow)
                followerObj.rotation = currRotation;
        }
    }
    #endregion
}


[System.Serializable]
public class DMethodInvoke
{
    public GameObject objTarget;

    [SerializeField]
    MethodInfo _tMethod;

    [SerializeField]
    public Type paramType;

    public bool boolValue;
    public int intValue;
    public float floatValue;
    public string stringValue;
    public Vector2 vec2Value;
    public Vector3 vec3Value;
    public Vector4 vec4Value;
    public Quaternion quatValue;
    public Color colorValue;
    public AnimationCurve curveValue;
    public UnityEngine.Object objectReferenceValue;

    public int stateIndex;
    public int methodIndex;

    public bool searchInFinger;

    public MethodInfo TMethod
    {
        get { return _tMethod; }
        set
        {
            _tMethod = value;
            paramType = GetParameterType(_tMethod);
        }
    }

    public void SetTrigger(GameObject target, Type classType, string methodName, System.Type parameterType)
    {
        objTarget = target;
        // Looks up a public method with exactly this one parameter type, or the parameterless one
        // for a null type as Execute treats it; TMethod becomes null when none matches.
        TMethod = classType.GetMethod(methodName, parameterType == null ? Type.EmptyTypes : new Type[] { parameterType });
        methodIndex = DMethodInvoke.GetMethodIndex(objTarget, TMethod);
        if (TMethod == null)
        {
            Debug.Log("Method no found: The name or parameter type are wrong");
        }

    }

    public void SetTrigger<T>(GameObject target, Type classType, string methodName, T parameterValue)
    {
        if (parameterValue == null || target == null || classType == null)
        {
            Debug.Log("SetTrigger fail, null parameters");
            return;
        }

        // The runtime type is used, so a derived argument must match the declared parameter type
        // exactly to be found.
        Type paramType = parameterValue.GetType();

        objTarget = target;
        TMethod = classType.GetMethod(methodName, new Type[] { paramType });
        methodIndex = DMethodInvoke.GetMethodIndex(objTarget, TMethod);
        if (TMethod == null)
        {
            Debug.Log("Method no found: The name or parameter type are wrong");
            return;
        }
        SetParameterValue<T>(parameterValue);
    }

    public void SetEnable(bool enable)
    {
        // Index 0 means enabled; any positive index makes Execute do nothing.
        if (enable) stateIndex = 0;
        else stateIndex = 1;
    }

    public void SetObjectValueFromFinger(GameObject objFinger)
    {
        // Only components up to three levels below Component are recognised.
        if (paramType?.BaseType == typeof(Component) || paramType?.BaseType?.BaseType == typeof(Component) || paramType?.BaseType?.BaseType?.BaseType == typeof(Component))
        {
            if (objFinger == null) return;
            Component tempComp = objFinger.GetComponent(paramType);
            if (tempComp == null)
            {
                objectReferenceValue = null;
                return;
            }
            // Stores the component found on the given object as the argument.
            objectReferenceValue = tempComp;
        }
    }

    public void ClearValues()
    {
        boolValue = false;
        intValue = 0;
        floatValue = 0;
        stringValue = string.Empty;
        vec2Value = Vector2.zero;
        vec3Value = Vector3.zero;
        vec4Value = Vector4.zero;
        quatValue = Quaternion.identity;
        colorValue = Color.white;
        curveValue = new AnimationCurve();
        objectReferenceValue = null;
    }

    public void SetParameterValue<T>(T value)
    {
        Type paramType = value.GetType();
        // GetType on a value never returns null; a null value throws before this check.
        if (paramType == null) return;

        if (paramType == typeof(bool))
        {
            boolValue = (bool)Convert.ChangeType(value, paramType);
        }
        else if (paramType == typeof(int))
        {
            intValue = (int)Convert.ChangeType(value, paramType);
        }
        else if (paramType == typeof(float))
        {
            floatValue = (float)Convert.ChangeType(value, paramType);
        }
        else if (paramType == typeof(string))
        {
            stringValue = (string)Convert.ChangeType(value, paramType);
        }
        else if (paramType == typeof(Vector2))
        {
            vec2Value = (Vector2)Convert.ChangeType(value, paramType);
        }
        else if (paramType == typeof(Vector3))
        {
            vec3Value = (Vector3)Convert.ChangeType(value, paramType);
        }
        else if (paramType == typeof(Vector4))
        {
            vec4Value = (Vector4)Convert.ChangeType(value, paramType);
        }
        else if (paramType == typeof(Quaternion))
        {
            quatValue = (Quaternion)Convert.ChangeType(value, paramType);
        }
        else if (paramType == typeof(Color))
        {
            colorValue = (Color)Convert.ChangeType(value, paramType);
        }
        else if (paramType == typeof(AnimationCurve))
        {
            curveValue = (AnimationCurve)Convert.ChangeType(value, paramType);
        }
        else if (paramType.BaseType == typeof(Component) || paramType.BaseType?.BaseType == typeof(Component) || paramType.BaseType?.BaseType?.BaseType == typeof(Component))
        {
            objectReferenceValue = value as UnityEngine.Object;
        }
    }

    //*** whitout check, risky to use 
    public void Execute(MethodInfo targetMethod, Type pParamType)
    {
        if (stateIndex > 0 || targetMethod == null)
        {
            return;
        }
        object comp;
        // Methods declared on GameObject are invoked on the object itself, others on its matching
        // component.
        if (targetMethod.DeclaringType == typeof(GameObject))
        {
            comp = objTarget;
        }
        else
        {
            comp = objTarget.GetComponent(targetMethod.DeclaringType);
        }
        // A null parameter type means a parameterless method call.
        if (pParamType == null)
        {
            targetMethod.Invoke(comp, null);
        }
        else if (pParamType == typeof(bool))
        {
            targetMethod.Invoke(comp, new object[] { boolValue });
        }
        else if (pParamType == typeof(int))
        {
            targetMethod.Invoke(comp, new object[] { intValue });
        }
        else if (pParamType == typeof(float))
        {
            targetMethod.Invoke(comp, new object[] { floatValue });
        }
        else if (pParamType == typeof(string))
        {
            targetMethod.Invoke(comp, new object[] { stringValue });
        }
        else if (pParamType == typeof(Vector2))
        {
            targetMethod.Invoke(comp, new object[] { vec2Value });
        }
        else if (pParamType == typeof(Vector3))
        {
            targetMethod.Invoke(comp, new object[] { vec3Value });
        }
        else if (pParamType == typeof(Vector4))
        {
            targetMethod.Invoke(comp, new object[] { vec4Value });
        }
        else if (pParamType == typeof(Quaternion))
        {
            targetMethod.Invoke(comp, new object[] { quatValue });
        }
        else if (pParamType == typeof(Color))
        {
            targetMethod.Invoke(comp, new object[] { colorValue });
        }
        else if (pParamType == typeof(AnimationCurve))
        {
            targetMethod.Invoke(comp, new object[] { curveValue });
        }
        else if (pParamType.BaseType == typeof(Component) || pParamType.BaseType?.BaseType == typeof(Component) || pParamType.BaseType?.BaseType?.BaseType == typeof(Component))
        {
            // Component arguments are only passed when a reference is set; otherwise the call is
            // skipped.
            if (objectReferenceValue)
            {
                targetMethod.Invoke(comp, new object[] { objectReferenceValue });
            }
        }
    }

    // Parameterless overload so it can be called from UI event references
    public void Execute()
    {
        Execute(TMethod, paramType);
    }

    /// <summary>
    /// Return index method in the list , is possible to use with the Overload method method: GetMethod
    /// </summary>
    public static int GetMethodIndex(GameObject obj, MethodInfo method)
    {
        int index = 0;
        if (obj != null && method != null)
        {
            List<MethodInfo> mList = new List<MethodInfo>();

            Component[] compAr = obj.GetComponents<Component>();

            // Two null slots head the list, so index 0 and 1 never map to a method and 0 also
            // means not found here.
            mList.Add(null);
            mList.Add(null);

            Type objType = obj.GetType();
            MethodInfo[] objMethodList = objType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            ParameterInfo[] pInfo;
            for (int j = 0; j < objMethodList.Length; j++)
            {
                pInfo = objMethodList[j].GetParameters();
                // Only methods taking zero or one parameter are listed, matching what Execute can
                // pass.
                if (pInfo.Length > 1)
                {
                    continue;
                }
                mList.Add(objMethodList[j]);
            }
            if (compAr.Length > 0)
            {
                for (int i = 0; i < compAr.Length; i++)
                {
                    if (compAr[i] == null)
                    {
                        continue;
                    }
                    objType = compAr[i].GetType();
                    objMethodList = objType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    for (int j = 0; j < objMethodList.Length; j++)
                    {
                        pInfo = objMethodList[j].GetParameters();
                        if (pInfo.Length > 1)
                        {
                            continue;
                        }
                        mList.Add(objMethodList[j]);
                    }
                }
                if (method != null)
                {
                    // IndexOf returns -1 when the method is not on this object or its components.
                    index = mList.IndexOf(method);
                }
            }
        }
        return index;
    }

    public static MethodInfo GetMethod(GameObject obj, int selectMethodIndex)
    {
        MethodInfo tempMethod = null;
        MethodInfo[] objMethodList;
        if (obj)
        {
            List<MethodInfo> mList = new List<MethodInfo>();

            Component[] compAr = obj.GetComponents<Component>();

            // Must build the list in the same order as GetMethodIndex so stored indexes map back
            // to the same method.
            mList.Add(null);
            mList.Add(null);

            Type objType = obj.GetType();
            objMethodList = objType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            ParameterInfo[] pInfo;
            for (int j = 0; j < objMethodList.Length; j++)
            {
                pInfo = objMethodList[j].GetParameters();
                if (pInfo.Length > 1)
                {
                    continue;
                }
                mList.Add(objMethodList[j]);
            }
            if (compAr.Length > 0)
            {
                for (int i = 0; i < compAr.Length; i++)
                {
                    if (compAr[i] == null)
                    {
                        continue;
                    }
                    objType = compAr[i].GetType();
                    objMethodList = objType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    for (int j = 0; j < objMethodList.Length; j++)
                    {
                        pInfo = objMethodList[j].GetParameters();
                        if (pInfo.Length > 1)
                        {
                            continue;
                        }
                        mList.Add(objMethodList[j]);
                    }
                }
                // A negative index is not rejected here.
                if (selectMethodIndex < mList.Count)
                {
                    tempMethod = mList[selectMethodIndex];
                }
            }
        }

        return tempMethod;
    }

    public static Type GetParameterType(MethodInfo method)
    {
        if (method == null) return null;

        ParameterInfo[] pInfo = method.GetParameters();
        // Methods with zero or several parameters report no parameter type.
        if (pInfo.Length == 1)
        {
            return pInfo[0].ParameterType;
        }

        return null;
    }
}
