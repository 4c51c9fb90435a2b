/*
 * Gives an object a smooth random drift around its starting local pose. Four random points inside
 * the unit sphere are Catmull-Rom control points, and t advances by hoverSpeed per second. Each
 * time t passes 1, the points shift down and a new one is drawn. The curve value offsets the
 * position and, with its axes swapped, the rotation. Updates arrive through
 * SceneManager.Instance's UpdateMain or FixedUpdateMain, and useFixedUpdate chooses which one
 * acts.
 */
using UnityEngine;

public class HoverMotion : MonoBehaviour
{
    public float hoverSpeed = 0.2f;

    public Vector3 positionSensitivity = Vector3.one;
    public Vector3 rotationSensitivity = new Vector3(5, 0, 5);

    public bool useFixedUpdate;

    private float t;

    private Vector3 initialPosition;
    private Vector3[] positions;

    private Quaternion initialRotation;
    private Quaternion[] rotations;

    void Awake()
    {
        initialPosition = transform.localPosition;
        initialRotation = transform.localRotation;

        positions = new Vector3[4];
        for (int positionIndex = 0; positionIndex < 4; ++positionIndex)
            positions[positionIndex] = Random.insideUnitSphere;
    }

    void Start()
    {
        SceneManager.Instance.UpdateMain += OnUpdate;
        SceneManager.Instance.FixedUpdateMain += OnFixedUpdate;
    }

    void OnDestroy()
    {
        SceneManager.Instance.UpdateMain -= OnUpdate;
        SceneManager.Instance.FixedUpdateMain -= OnFixedUpdate;
    }

    private T CatmullRomInterpolate<T>(LinearCombination4<T> combine, T y0, T y1, T y2, T y3, float t)
    {
        // These are the coefficients of the cubic a·t³ + b·t² + c·t + y1, which passes through y1
        // at t = 0 and y2 at t = 1. The combine delegate supplies the weighted sum for the type.
        T termA = combine(-1.0f / 2, y0, 3.0f / 2, y1, -3.0f / 2, y2, 1.0f / 2, y3);
        T termB = combine(1.0f, y0, -5.0f / 2, y1, 2.0f, y2, -1.0f / 2, y3);
        T termC = combine(-1.0f / 2, y0, 0.0f, y1, 1.0f / 2, y2, 0.0f, y3);
        T valueD = y1;

        return combine(t * t * t, termA, t * t, termB, t, termC, 1.0f, valueD);
    }

    private delegate T LinearCombination4<T>(float s0, T v0, float s1, T v1, float s2, T v2, float s3, T v3);

    void OnFixedUpdate()
    {
        if (useFixedUpdate)
            UpdateFunction();
    }

    void OnUpdate()
    {
        if (!useFixedUpdate)
            UpdateFunction();
    }

    void UpdateFunction()
    {
        // Inside a fixed update, Time.deltaTime returns the fixed step, so the drift rate is the
        // same in either mode.
        t += Time.deltaTime * hoverSpeed;

        // A loop rather than an if, so a long frame that advances t by more than 1 shifts the
        // points several times.
        while (t >= 1.0f)
        {
            positions[0] = positions[1];
            positions[1] = positions[2];
            positions[2] = positions[3];
            positions[3] = Random.insideUnitSphere;

            t -= 1.0f;
        }

        Vector3 hover = CatmullRomInterpolate((s0, v0, s1, v1, s2, v2, s3, v3) => { return s0 * v0 + s1 * v1 + s2 * v2 + s3 * v3; }, positions[0], positions[1], positions[2], positions[3], t);

        transform.localPosition = initialPosition + Vector3.Scale(hover, positionSensitivity);

        // Rotation uses the offset with x and z swapped, so drift along x tilts around z. The
        // default sensitivities give about 5 degrees on x and z and none on y.
        Vector3 rotation = Vector3.Scale(rotationSensitivity, new Vector3(hover.z, hover.y, hover.x));
        transform.localRotation = initialRotation * Quaternion.Euler(rotation);
    }
}
