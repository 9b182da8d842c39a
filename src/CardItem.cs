/*
 * Places and turns a card on an arc around a root point, easing a little further toward its target
 * each frame. RefreshData stores the target as an angle in radians and a radius, and turns the
 * layer number into a z offset. For example, a zPos of 5 becomes -0.1, so higher layers sit at
 * lower z.
 */
using UnityEngine;

public class CardItem : MonoBehaviour
{
    public Vector3 root;

    public float rot;

    public float size;

    public float zPos;

    public void RefreshData(Vector3 root, float rot, float size, float zPos)
    {
        this.root = root;
        this.rot = rot;
        this.size = size;
        this.zPos = -zPos * 0.02f;
    }

    private void Update()
    {
        SetPos();
    }

    public float animSpeed = 10f;

    public void SetPos()
    {
        float tarX = root.x + Mathf.Cos(rot) * size;
        float tarY = root.y + Mathf.Sin(rot) * size;
        // Each frame the card covers deltaTime * animSpeed of the remaining distance. At 60 fps
        // with animSpeed 10, that is about 16%.
        transform.position = Vector3.Lerp(transform.position, new Vector3(tarX, tarY, root.z + zPos), Time.deltaTime * animSpeed);

        float angle = GetAngleInDegrees(root, transform.position);

        Vector3 rotation = transform.localEulerAngles;

        Quaternion targetRotation = Quaternion.Euler(new Vector3(0, 0, angle));

        // The card turns toward its target angle by at most deltaTime * animSpeed * 30 degrees per
        // frame, which is about 4.8 degrees at 60 fps.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, Time.deltaTime * animSpeed * 30);
    }

    public static float GetAngleInDegrees(Vector3 positionA, Vector3 positionB)
    {
        Vector3 direction = positionB - positionA;
        Vector3 directionNorm = direction.normalized;

        float angleInRadians = Mathf.Acos(Vector3.Dot(directionNorm, Vector3.up));

        // The z part of Cross(d, up) equals d.x. Directions to the right of root are therefore
        // mapped to 180–360 degrees. For (1,0), acos gives 90 degrees, which becomes 270 degrees;
        // that z rotation turns the card's up axis to point right, away from root.
        if (Vector3.Cross(directionNorm, Vector3.up).z > 0)
            angleInRadians = 2 * Mathf.PI - angleInRadians;
        return angleInRadians * Mathf.Rad2Deg;
    }
}
