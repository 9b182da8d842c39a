/*
 * Bouncing 2D body. It gets a random spin impulse at Start. Each collision with a Ground-tagged
 * object then adds a fixed upward impulse and a random sideways impulse, so it keeps hopping
 * unpredictably. It requires a Rigidbody2D on the same object.
 */
using UnityEngine;

public class Test_Bounce : MonoBehaviour
{
    public float bounceForce = 10f; // 上跳的力度
    public float randomForceRange = 5f; // 左右移动的随机力度范围
    public float initialTorque = 100f; // 初始旋转力矩

    private Rigidbody2D rb;

    void Start()
    {
        // 获取刚体
        rb = GetComponent<Rigidbody2D>();
        // 初始随机旋转力矩
        rb.AddTorque(Random.Range(-initialTorque, initialTorque), ForceMode2D.Impulse);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // 检测碰撞到标签为 Ground 的物体
        if (collision.gameObject.CompareTag("Ground"))
        {
            // 施加向上的力
            rb.AddForce(Vector2.up * bounceForce, ForceMode2D.Impulse);
            // 施加随机的左右力
            float randomForce = Random.Range(-randomForceRange, randomForceRange);
            rb.AddForce(Vector2.right * randomForce, ForceMode2D.Impulse);
        }
    }
}
