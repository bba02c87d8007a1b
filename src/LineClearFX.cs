/*
 * Plays a one-shot line-clear sweep: PlayLineClearFX enables the component, picks the texture,
 * particle rotation and sprite mirroring for the direction, and restarts moveCurve. LateUpdate
 * then calls Step each frame, which turns the curve's elapsed ratio into an X or Y position and
 * reports progress through onStep. When the curve is done, Finish fires the finish events once,
 * drops every subscriber, stops the particles, deactivates the object and resets speed and
 * scoreMultiplier. Events, row, col and scoreMultiplier must therefore be set again before each
 * play.
 */
using System;
using UnityEngine;

[Serializable]
public struct int2
{
    public int x;
    public int y;

    public int2(int _x, int _y)
    {
        x = _x;
        y = _y;
    }
}

// 유저수정가능 : 하단 라인삭제 효과 시작 위치, 거리 변경 가능
// SetPosAndDist 메서드로 설정 가능.
public class LineClearFX : MonoBehaviour
{
    public exSprite sprite;
    public ParticleSystem particle;
    public exTimebasedCurve moveCurve;

    public exTextureInfo horizontalTI;
    public exTextureInfo verticalTI;

    /// <summary>
    /// Sent through onStep for Right and Left sweeps, while col is used for Down and for
    /// onFinishTFirstPart.
    /// </summary>
    [NonSerialized]
    public int row;

    [NonSerialized]
    public int col;

    public Direction direction = Direction.Down;

    /// <summary>
    /// Finish sets this back to 1, so a multiplier must be set again for each play.
    /// </summary>
    [NonSerialized]
    public float scoreMultiplier = 1.0f;

    public enum Direction
    {
        Right, // 왼쪽에서 오른쪽으로
        Left, // 오른쪽에서 왼쪽으로
        Down // 위에서 아래로
    }

    Vector3 rightRotation = new Vector3(0, -90, 0);
    Vector3 leftRotation = new Vector3(0, 90, 0);
    Vector3 verticalRotation = new Vector3(-90, 0, 0);
    /// <summary>
    /// Only horizontal sweeps use these; Down uses fixed numbers in Step.
    /// </summary>
    float startingPosX = -400.0f;
    float travelDistance = 1000.0f;


    /// <summary>
    /// 진행된 비율, row or col (row or col은 라인 삭제될 곳에 할당될 번호),  스코어 배수 넘겨줌.
    /// </summary>
    public event Action<int, float, float> onStep;

    public event Action<int> onFinishTFirstPart;
    public event Action onFinish;

    void OnEnable()
    {
        sprite.enabled = true;
    }

    void OnDisable()
    {
        particle.Stop();
        particle.Clear();
        sprite.enabled = false;
    }

    /// <summary>
    /// Runs only while enabled, and Init and Finish disable it, so Step runs only between
    /// PlayLineClearFX and Finish.
    /// </summary>
    void LateUpdate()
    {
        Step();
    }

    public void Init()
    {
        this.enabled = false; // 켜지지 않도록
    }

    public void SetPosAndDist(float _startingPosX = -400.0f, float _travelDist = 1000.0f)
    {
        startingPosX = _startingPosX;
        travelDistance = _travelDist;
    }

    /// <summary>
    /// 움직일 방향
    /// </summary>
    public void PlayLineClearFX(Direction _direction = Direction.Down)
    {
        this.enabled = true;
        direction = _direction;
        if (direction == Direction.Down)
        {
            sprite.textureInfo = verticalTI;
            particle.transform.eulerAngles = verticalRotation;
        }
        else
        {
            sprite.textureInfo = horizontalTI;
            if (direction == Direction.Right)
            {
                particle.transform.eulerAngles = rightRotation;
                // Resets the mirroring that a previous Left play may have left on a reused
                // instance.
                sprite.transform.localScale = Vector3.one;
            }
            else
            {
                particle.transform.eulerAngles = leftRotation;
                // A negative X scale mirrors the horizontal texture so it faces leftward.
                sprite.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
            }
        }
        moveCurve.Start(true, -1);
        particle.Play();
    }

    public void Step()
    {
        float elapsedTimeRatio = moveCurve.Step();
        // 좌에서 우로
        if (direction == Direction.Right)
        {
            // With the defaults -400 and 1000, a ratio of 0.5 gives X = 100 and a ratio of 1 gives
            // X = 600.
            float posX = startingPosX + travelDistance * elapsedTimeRatio;
            transform.position = new Vector3(posX, transform.position.y, transform.position.z);
            if (onStep != null)
                onStep(row, elapsedTimeRatio, scoreMultiplier);
        }
        // 우에서 좌로
        else if (direction == Direction.Left)
        {
            // With the defaults, a ratio of 1 gives X = -1400, so a leftward sweep needs its start
            // set through SetPosAndDist.
            float posX = startingPosX - travelDistance * elapsedTimeRatio;
            transform.position = new Vector3(posX, transform.position.y, transform.position.z);
            if (onStep != null)
                onStep(row, elapsedTimeRatio, scoreMultiplier);
        }
        // 위에서 아래로
        else if (direction == Direction.Down)
        {
            // Y goes from 530 at ratio 0 to -670 at ratio 1.
            float posY = 530.0f - 1200.0f * elapsedTimeRatio;
            transform.position = new Vector3(transform.position.x, posY, transform.position.z);
            if (onStep != null)
                onStep(col, elapsedTimeRatio, scoreMultiplier);
        }

        // Checked after onStep, so the last frame's progress is reported before the finish events.
        if (moveCurve.IsTimeUp())
        {
            Finish();
        }
    }

    void Finish()
    {
        // Each event is invoked and then cleared, so a subscription fires at most once per play.
        if (onFinishTFirstPart != null)
        {
            onFinishTFirstPart(col);
            onFinishTFirstPart = null;
        }

        if (onFinish != null)
        {
            onFinish();
            onFinish = null;
        }

        particle.Stop();
        particle.Clear();
        this.enabled = false;
        // Deactivating the object also runs OnDisable, which hides the sprite.
        this.gameObject.SetActive(false);
        onStep = null;
        moveCurve.speed = 1.0f;
        scoreMultiplier = 1.0f;
    }
}
