/*
 * A grid tile that PuzzleGenerator places, groups and fires upward as a bullet at enemies in its
 * column. Initialize must run first, because SetIndex, Emit, EmitCheck and Update read the stored
 * generator. MarkEnable and MarkDisable switch the tile between ACTIVE and STAY. Emit fires only
 * once every item sharing its GroupCode has settled, which Update reports through mIsStop. Emit
 * then sets Strength, notifies the generator and switches to EMIT. In EMIT, Update moves the tile
 * up, damages the nearest enemies under the emit points and calls DestroyBullet past the top of
 * the view. DestroyBullet adds area damage for master Bomb, Fire and Thunder tiles.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class StepSet
{
    public TutorialItemSet[] TutorialItems;
    public ActivableIndexSet[] ActivableIndex;
    public int[] EmitableIndex;
    public int Turn;

    /// <summary>
    /// Only the From field is compared. An empty ActivableIndex array gives false.
    /// </summary>
    public bool ContainsIndex(int index)
    {
        foreach (ActivableIndexSet set in ActivableIndex)
        {
            if (set.From == index)
                return true;
        }

        return false;
    }
}

[System.Serializable]
public class TutorialItemSet
{
    public int Index;
    public GameObject Item;
}

[System.Serializable]
public class ActivableIndexSet
{
    public PuzzleGenerator.PuzzleDirection Direction;
    public int From;
    public int To;
}

[System.Serializable]
public class PuzzleItem : MonoBehaviour
{
    public enum PuzzleItemState
    {
        STAY,
        EMIT,
        ACTIVE,
        LOSE,
    }

    public int PuzzleIndex;
    public PuzzleItemType PuzzleType;

    public int X;
    public int Y;

    public GameObject EffectParticle;
    public GameObject EnergyItem;
    public GameObject SpellItem;
    public GameObject EffectOnDestroy;

    /// <summary>
    /// Can emitable, not active emit yet, emit, emit over, trashed
    /// </summary>
    public PuzzleItemState State;

    /// <summary>
    /// Is Master item of group
    /// </summary>
    public bool IsMaster;

    /// <summary>
    /// Is item attacched by mouse event
    /// </summary>
    public bool Dragging;

    /// <summary>
    /// OnDistorting sets this and OnDistorted clears it. While it is true, Update shows the base,
    /// energy and spell visuals together instead of choosing by State.
    /// </summary>
    public bool Distorting;

    /// <summary>
    /// Starts at 1. Emit adds the player's strength and applies the chain and master multipliers.
    /// DestroyBullet deals half of it as splash damage. MarkDisable resets it to 1.
    /// </summary>
    public float Strength = 1;

    /// <summary>
    /// MarkEnable(int) multiplies this by strength squared. For example, strength 2 turns HP 1 into
    /// 4. MarkDisable resets it to 1.
    /// </summary>
    public float HP = 1;

    /// <summary>
    /// int.MinValue means the item belongs to no group. Emit and EmitCheck pass this value to the
    /// generator to find group members.
    /// </summary>
    public int GroupCode = int.MinValue;

    /// <summary>
    /// Upward travel speed per second while in EMIT. Chained emits raise it by EmitSpeedDelta times
    /// the chain count.
    /// </summary>
    public float EmitSpeed = 10;

    public float EmitSpeedDelta = 50;

    /// <summary>
    /// Store bullet collider
    /// </summary>
    public List<EnemyController> Colliders = new List<EnemyController>();

    public Vector3 OriginPosition = Vector3.zero;
    public Vector3 TargetPosition = Vector3.zero;

    public Vector3 OriginOffset = Vector3.zero;

    public PuzzleItem MovingPair;

    /// <summary>
    /// A snapshot taken by SaveInformation and compared by IsPositionChanged.
    /// </summary>
    private int mOldX;
    private int mOldY;
    /// <summary>
    /// Set by Update when the item has reached its grid cell, and for masters its scale as well.
    /// Emit waits until every member of the group has it set.
    /// </summary>
    private bool mIsStop;

    private PuzzleGenerator mPuzzleGenerator;

    /// <summary>
    /// Initialize the instance.
    /// </summary>
    public void Initialize(PuzzleGenerator iPuzzleGenerator)
    {
        // Must run before any other call that uses mPuzzleGenerator.
        IsMaster = false;
        EnergyItem.active = false;
        mPuzzleGenerator = iPuzzleGenerator;
        if (EffectParticle != null)
        {
            EffectParticle.active = false;
        }
    }
    
    /// <summary>
    /// Sets the X Y.
    /// </summary>
    public void SetXY(int iX, int iY)
    {
        X = iX;
        // Y is stored negated so that rows run downward. Update multiplies Y by GridSize, so row 3
        // sits at -3 * GridSize.
        Y = iY * -1;
    }

    public void SetIndex(int iIndex)
    {
        // Row-major decoding. With Width 7, index 10 gives X=3 and Y=-1.
        X = iIndex % mPuzzleGenerator.Width;
        Y = iIndex / mPuzzleGenerator.Width *-1;
        PuzzleIndex = iIndex;
    }

    /// <summary>
    /// Marks the enable.
    /// </summary>
    public void MarkEnable()
    {
        // Activates the item at normal scale without touching IsMaster, Strength or HP.
        State = PuzzleItemState.ACTIVE;
        animation.Stop();
        EnergyItem.animation.Stop();
        transform.localScale = Vector3.one;
        animation.Play("AnimateDistort");
    }
    
    public void VictoryPerformance()
    {
        // Shows the item as active at normal size with its collider disabled, and clears its
        // master status.
        State = PuzzleItemState.ACTIVE;
        collider.enabled = false;
        animation.Stop();
        EnergyItem.animation.Stop();
        SpellItem.animation.Stop();        
        EnergyItem.GetComponent<exSpriteAnimation>().Play("PuzzleStay");
        EnergyItem.GetComponent<exSprite>().scale = new Vector2(0.8f, 0.8f);
        SpellItem.transform.localScale = Vector3.one;
        EnergyItem.transform.localScale = Vector3.one;
        IsMaster = false;
        transform.localScale = Vector3.one;
        animation.Play("AnimateDistort");
    }

    public void OnDistorting()
    {
        Distorting = true;
    }

    public void OnDistorted()
    {
        Distorting = false;
    }

    /// <summary>
    /// Marks the enable.
    /// </summary>
    public void MarkEnable(int strength)
    {
        // HP compounds across repeated calls. For example, strength 3 multiplies HP by 9.
        HP *= strength * strength;
        State = PuzzleItemState.ACTIVE;
        animation.Stop();
        EnergyItem.animation.Stop();
        // The whole item is scaled by strength. For strength 2 or more the item becomes a master.
        // This method only ever sets IsMaster; only MarkDisable and VictoryPerformance clear it.
        transform.localScale = Vector3.one * strength;
        if (strength >= 2)
        {
            IsMaster = true;
        }
        animation.Play("AnimateDistort");
        // Masters play the large sprite animation at sprite scale 0.4. Other items scale their
        // energy and spell children by strength instead.
        if (IsMaster)
        {
            EnergyItem.GetComponent<exSpriteAnimation>().Play("PuzzleStayLarge");
            EnergyItem.GetComponent<exSprite>().scale = new Vector2(0.4f, 0.4f);
        }
        else
        {
            EnergyItem.transform.localScale = Vector3.one * strength;
            SpellItem.transform.localScale = Vector3.one * strength;
            EnergyItem.GetComponent<exSpriteAnimation>().Play("PuzzleStay");
            EnergyItem.GetComponent<exSprite>().scale = new Vector2(0.8f, 0.8f);
        }
    }

    /// <summary>
    /// Marks the disable.
    /// </summary>
    public void MarkDisable()
    {
        // Returns the item to its idle STAY form. Strength, HP, group, master flag, scales and
        // sprite all go back to their defaults.
        animation.Stop();
        EnergyItem.animation.Stop();
        Strength = 1;
        HP = 1;
        State = PuzzleItemState.STAY;
        transform.localScale = Vector3.one;
        EnergyItem.transform.localScale = Vector3.one;
        SpellItem.transform.localScale = Vector3.one;
        GroupCode = int.MinValue;
        IsMaster = false;
        // All three renderers are tinted half grey.
        transform.renderer.material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 1f));
        EnergyItem.transform.renderer.material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 1f));
        SpellItem.transform.renderer.material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 1f));
        EnergyItem.GetComponent<exSpriteAnimation>().Play("PuzzleStay");
        EnergyItem.GetComponent<exSprite>().scale = new Vector2(0.8f, 0.8f);

        Distorting = false;
    }

    public void PlaySound()
    {
        SoundController.PlaySE(SEClips.CHANGE);
    }

    /// <summary>
    /// Emites the check.
    /// </summary>
    /// <returns><c>true</c>, if check was emited, <c>false</c> otherwise.</returns>
    /// <param name="iChainCount">I chain count.</param>
    public bool EmitCheck(int iChainCount)
    {
        // Runs the same checks as Emit but changes nothing. The chain count does not affect the
        // result.
        if (State != PuzzleItemState.ACTIVE)
            return false;
        foreach (PuzzleItem item in mPuzzleGenerator.FindItemByGroupCode(GroupCode))
        {
            if (!item.mIsStop)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Emit the specified iChainCount.
    /// </summary>
    /// <param name="iChainCount">I chain count.</param>
    public bool Emit(int iChainCount)
    {
        // Returns false without side effects unless the item is active and every item in its group
        // has settled.
        if (State != PuzzleItemState.ACTIVE)
            return false;
        foreach (PuzzleItem item in mPuzzleGenerator.FindItemByGroupCode(GroupCode))
        {
            if (!item.mIsStop)
            {
                return false;
            }
        }
        // Places the bullet at a depth 50 below the generator's z, while keeping its x and y.
        transform.position = new Vector3(transform.position.x, transform.position.y, mPuzzleGenerator.transform.position.z - 50);
        if (iChainCount > 0)
        {
            // Example: Strength 1, player strength 2 and chain 2 give (1 + 2) * 6 = 18. A master
            // then doubles this to 36. With no chain the result is just 3.
            Strength = (Strength + PlayerController.sInstance.Strength) * (iChainCount * 3);
        }
        else
        {
            Strength = Strength + PlayerController.sInstance.Strength;
        }
        if (IsMaster)
        {
            Strength *= 2f;
        }
        // The generator is told to release grid slot PuzzleIndex before this item switches to
        // EMIT.
        mPuzzleGenerator.DestroyPuzzleItem(PuzzleIndex);
        State = PuzzleItemState.EMIT;
        // Trail widths are multiplied by the item's x scale, so a master at scale 2 gets a trail
        // twice as wide. A chain of 2 or more also turns on the particle effect.
        if (iChainCount > 0 && Strength > 0)
        {
            TrailRenderer tr = EnergyItem.GetComponent<TrailRenderer>();
            tr.startWidth *= transform.localScale.x;
            tr.endWidth *= transform.localScale.x;
            tr.enabled = true;
            if (iChainCount >= 2)
            {
                if (EffectParticle != null)
                {
                    EffectParticle.active = true;
                }
                SoundController.PlaySE(SEClips.EMIT3);
            }
            else
            {
                SoundController.PlaySE(SEClips.EMIT2);
            }

            // For example, chain 2 with the default values gives 10 + 50 * 2 = 110.
            EmitSpeed += EmitSpeedDelta * iChainCount;

        }
        else
        {
            SoundController.PlaySE(SEClips.EMIT);
        }
        if (IsMaster)
        {
            GetComponentInChildren<exSpriteAnimation>().Play("PuzzleEmitLarge");
        }
        else
        {
            GetComponentInChildren<exSpriteAnimation>().Play("PuzzleEmit");
        }

        return true;
    }

    void Update()
    {
        if (State == PuzzleItemState.LOSE)
        {
            // In LOSE, the item eases toward y = -Screen.height, covering a deltaTime fraction of
            // the remaining distance each frame.
            Vector3 targetPosition = transform.position;
            targetPosition.y = -1 * Screen.height;
            transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime);
        }
        else if (State == PuzzleItemState.EMIT)
        {
            // Translate uses the item's local axes, since no Space is given.
            transform.Translate(EmitSpeed * Vector3.up * Time.deltaTime);

            // The list is rebuilt every frame. It only stops the same enemy from being picked
            // twice within one frame.
            List<EnemyController> collidedEnemies = new List<EnemyController>();

            EnemyController found = null;

            // X is the column index into the enemy generator's emit points.
            Transform emitPoint = PlayerController.sInstance.EnemyGenerator.EmitPoints[X].transform;

            found = FindClosestEnemy(emitPoint, collidedEnemies);

            if (found != null)
            {
                // An enemy counts as hit only once the bullet's y has reached or passed it.
                if (found.transform.position.y <= transform.position.y)
                    collidedEnemies.Add(found);
            }

            // A master also takes the next nearest enemy in its own column.
            if (IsMaster)
            {
                found = FindClosestEnemy(emitPoint, collidedEnemies);

                if (found != null)
                {
                    if (found.transform.position.y <= transform.position.y)
                        collidedEnemies.Add(found);
                }
            }

            // A master also hits up to two enemies in column X + 1, if that column exists.
            if (IsMaster && X + 1 < PlayerController.sInstance.EnemyGenerator.EmitPoints.Length)
            {
                EnemyController found2 = null;

                Transform emitPoint2 = PlayerController.sInstance.EnemyGenerator.EmitPoints[X + 1].transform;

                found2 = FindClosestEnemy(emitPoint2, collidedEnemies);

                if (found2 != null)
                {
                    if (found2.transform.position.y <= transform.position.y)
                        collidedEnemies.Add(found2);
                }

                found2 = FindClosestEnemy(emitPoint2, collidedEnemies);

                if (found2 != null)
                {
                    if (found2.transform.position.y <= transform.position.y)
                        collidedEnemies.Add(found2);
                }
            }

            foreach (EnemyController enemy in collidedEnemies)
            {
                enemy.OnDamage(gameObject);
            }

            // The bullet is removed once it passes orthographicSize minus the generator's y, plus
            // half of Strength * GridSize.
            if (transform.localPosition.y > Camera.main.orthographicSize - mPuzzleGenerator.transform.position.y + ((Strength * mPuzzleGenerator.GridSize) / 2))
            {
                DestroyBullet();
            }
        }
        else
        {
            if (!Dragging)
            {
                if (IsMaster)
                {
                    // A master targets the centre of the block whose top-left cell is (X, Y). The
                    // target scale eases toward (1,1,0)*2 + (0,0,1), which is (2,2,1).
                    float halfGrid = mPuzzleGenerator.GridSize * 0.5f;
                    Vector3 targetPosition = new Vector3(X * mPuzzleGenerator.GridSize + halfGrid, Y * mPuzzleGenerator.GridSize - halfGrid, 0f);
                    Vector3 targetScale = Vector3.Lerp(transform.localScale, (Vector3.one + Vector3.back) * 2f + Vector3.forward, Time.deltaTime * 10f);

                    // The position is snapped at once, but reaching it is judged from the distance
                    // before the snap. So mIsStop stays false on the frame the item jumps.
                    bool positionReached = Vector3.Distance(transform.localPosition, targetPosition) < 0.1f;
                    transform.localPosition = targetPosition;

                    bool scaleReached = Vector3.Distance(transform.localScale, targetScale) < 0.1f;
                    transform.localScale = targetScale;

                    mIsStop = positionReached && scaleReached;
                }
                else
                {
                    // z is forced to 0, then the item eases toward its cell at 10 * deltaTime per
                    // frame. It counts as stopped once a frame's step is under 0.1.
                    transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0f);
                    Vector3 nextPosition = Vector3.Lerp(transform.localPosition, new Vector3(X * mPuzzleGenerator.GridSize, Y * mPuzzleGenerator.GridSize, 0f), Time.deltaTime * 10f);
                    mIsStop = Vector3.Distance(transform.localPosition, nextPosition) < 0.1f;
                    transform.localPosition = nextPosition;
                }
            }
        }
        
        // keep effect, but not distort
        if (!Distorting)
        {
            // STAY shows only the base sprite. EMIT shows only the energy sprite. ACTIVE and LOSE
            // show the energy and spell sprites.
            if (State == PuzzleItemState.STAY)
            {
                SpellItem.SetActiveRecursively(false);
                EnergyItem.active = false;
                renderer.enabled = true;
            }
            else if (State == PuzzleItemState.EMIT)
            {
                EnergyItem.active = true;
                renderer.enabled = false;
                SpellItem.SetActiveRecursively(false);
            }
            else
            {
                EnergyItem.active = true;
                renderer.enabled = false;
                SpellItem.SetActiveRecursively(true);
            }
        }
        else
        {
            EnergyItem.active = true;
            renderer.enabled = true;
            SpellItem.active = true;
        }
    }

    /// <summary>
    /// Scans the direct children of the emit point for enemies that can collide and are not
    /// excluded.
    /// </summary>
    private EnemyController FindClosestEnemy(Transform emitPoint, List<EnemyController> excluded)
    {
        EnemyController closest = null;
        float closestDistance = float.MaxValue;
        for (int i = 0; i < emitPoint.childCount; i++)
        {
            EnemyController enemy = emitPoint.GetChild(i).GetComponent<EnemyController>();
            if (enemy != null && enemy.CanCollide && !excluded.Contains(enemy))
            {
                // The distance is signed, so the enemy with the lowest y wins, even one below the
                // bullet. Example: with the bullet at y 200 and enemies at y 100 and y 300, the
                // values are -100 and 100, so y 100 is chosen.
                float distance = enemy.transform.position.y - transform.position.y;
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closest = enemy;
                }
            }
        }
        return closest;
    }

    public void SaveInformation()
    {
        mOldX = X;
        mOldY = Y;
    }

    public bool IsPositionChanged
    {
        get
        {
            // True when X or Y differs from the last SaveInformation snapshot.
            return (mOldX != X || mOldY != Y);
        }
    }

    public void DestroyBullet()
    {
        // Only master Bomb, Fire and Thunder items deal splash damage. Every item type reaches the
        // Destroy at the end.
        if(PuzzleType == PuzzleItemType.Bomb && IsMaster)
        {
            // Bomb hits enemies within one EnemySize in x and in y of any enemy in Colliders.
            // Enemies already in Colliders are skipped. Each other enemy takes Strength * 0.5
            // once, for example 18 from Strength 36.
            List<EnemyController> damagedEnemy = new List<EnemyController>();
            foreach(EnemyController enemy in PlayerController.sInstance.EnemyGenerator.EnemyList)
            {
                foreach (EnemyController collider in Colliders)
                {
                    try
                    {
                        if(enemy != null && collider != null)
                        {
                            if (enemy.transform.position.y >= collider.transform.position.y - PlayerController.sInstance.EnemyGenerator.EnemySize.y)
                            {
                                if (enemy.transform.position.y <= collider.transform.position.y + PlayerController.sInstance.EnemyGenerator.EnemySize.y)
                                {
                                    if (enemy.transform.position.x == collider.transform.position.x || (enemy.transform.position.x >= collider.transform.position.x - PlayerController.sInstance.EnemyGenerator.EnemySize.x && enemy.transform.position.x <= collider.transform.position.x + PlayerController.sInstance.EnemyGenerator.EnemySize.x))
                                    {
                                        if(!Colliders.Contains(enemy) && !damagedEnemy.Contains(enemy))
                                        {
                                            enemy.HP -= Strength * 0.5f;
                                            // An enemy at 0 HP or below plays its death animation
                                            // and stops colliding.
                                            if(enemy.HP <= 0)
                                            {
                                                enemy.PlayAnimation(EnemyAnimations.Death);
                                                enemy.CanCollide = false;
                                            }
                                            damagedEnemy.Add(enemy);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (MissingReferenceException)
                    {

                    }
                }
            }
        }
        else if(PuzzleType == PuzzleItemType.Fire && IsMaster)
        {
            // Fire hits enemies at exactly the same y as a collider, offset exactly one
            // EnemySize.x to the left or right.
            List<EnemyController> damagedEnemy = new List<EnemyController>();
            foreach (EnemyController enemy in PlayerController.sInstance.EnemyGenerator.EnemyList)
            {
                foreach (EnemyController collider in Colliders)
                {
                    try
                    {
                        if (enemy != null && collider != null)
                        {
                            if (enemy.transform.position.y == collider.transform.position.y)
                            {
                                if (enemy.transform.position.x == collider.transform.position.x - PlayerController.sInstance.EnemyGenerator.EnemySize.x || enemy.transform.position.x == collider.transform.position.x + PlayerController.sInstance.EnemyGenerator.EnemySize.x)
                                {
                                    if (!Colliders.Contains(enemy) && !damagedEnemy.Contains(enemy))
                                    {
                                        enemy.HP -= Strength * 0.5f;
                                        if (enemy.HP <= 0)
                                        {
                                            enemy.PlayAnimation(EnemyAnimations.Death);
                                            enemy.CanCollide = false;
                                        }
                                        damagedEnemy.Add(enemy);
                                    }
                                }
                            }
                        }
                    }
                    catch (MissingReferenceException)
                    {

                    }
                }
            }
        }
        else if(PuzzleType == PuzzleItemType.Thunder && IsMaster)
        {
            // Thunder hits enemies under the same parent as a collider. They must lie from the
            // collider's y up to 2 * EnemySize.y + 10 above it.
            List<EnemyController> damagedEnemy = new List<EnemyController>();
            int hitCount = 0;
            foreach (EnemyController enemy in PlayerController.sInstance.EnemyGenerator.EnemyList)
            {
                foreach (EnemyController collider in Colliders)
                {
                    try
                    {
                        if (enemy != null && collider != null && enemy.transform.parent == collider.transform.parent)
                        {
                            if (enemy.transform.position.y <= collider.transform.position.y + PlayerController.sInstance.EnemyGenerator.EnemySize.y * 2 + 10)
                            {
                                // hitCount is shared across all colliders, so at most two enemies
                                // take Thunder damage in total.
                                if (enemy.transform.position.y >= collider.transform.position.y && hitCount < 2)
                                {
                                    if(!Colliders.Contains(enemy) && !damagedEnemy.Contains(enemy))
                                    {
                                        enemy.HP -= Strength * 0.5f;
                                        if (enemy.HP <= 0)
                                        {
                                            enemy.PlayAnimation(EnemyAnimations.Death);
                                            enemy.CanCollide = false;
                                        }
                                        damagedEnemy.Add(enemy);
                                        ++hitCount;
                                    }
                                }
                            }
                        }
                    }
                    catch (MissingReferenceException)
                    {

                    }
                }
            }
        }
        // The item's object is destroyed whatever its type.
        Object.Destroy(gameObject);
    }

    public void EmitEffect(Vector3 iPosition)
    {
        if (EffectOnDestroy != null)
        {
            // The effect is spawned at z 0, at the given x and y, with no rotation.
            iPosition.z = 0;
            Instantiate(EffectOnDestroy, iPosition, Quaternion.identity);
        }
    }

}
