/*
 * Spawns pooled loot objects (mystery boxes, coins, XP orbs, HP pickups, torches, special and
 * quest items) at a transform, throws them with randomised upward physics velocities, and pops
 * floating "+N" text over the UI. Each spawn method calls FrameRateController.DeclareActivity,
 * takes objects from PoolManager and, where needed, schedules HUD updates and text pops with
 * DOVirtual.DelayedCall so they land after the burst starts. PopText projects a world point into
 * the current popping-text zone and plays a DOTween sequence that returns the text to the pool
 * when it ends. One shared instance is reached through Instance.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class LootFactory
{
    /// <summary>
    /// The private constructor and the static initializer below mean the single instance is built
    /// when the class is first used.
    /// </summary>
    private LootFactory()
    {
    }

    private static LootFactory _instance = new LootFactory();
    public static LootFactory Instance { get { return _instance; } }
    public int ParamForTween;

    /// <summary>
    /// Picks the sound and prefab by box type. Rare and Common also bump their HUD counters; any
    /// other value, such as StarBox, uses AwesomeMysteryBox and changes no counter. Placement and
    /// launch are left to InstantiateMysteryBox.
    /// </summary>
    public GameObject DropMysteryBox( MysteryBoxType rareDrop, Transform transform, float offsetY = 1.3f, bool towardsCam = false )
    {
        FrameRateController.Instance.DeclareActivity();
        GameObject mysteryBox;
        if ( rareDrop == MysteryBoxType.Rare )
        {
            SoundManager.instance.PlaySound( "Sound/SoundFX/rare_crate_loot" );
            mysteryBox = InstantiateMysteryBox( "RareMysteryBox", transform, offsetY, towardsCam );
            InGameHudView.Instance.RareMysteryBoxes += 1;
        }
        else if ( rareDrop == MysteryBoxType.Common )
        {
            SoundManager.instance.PlaySound( "Sound/SoundFX/common_crate_loot" );
            mysteryBox = InstantiateMysteryBox( "MysteryBox", transform, offsetY, towardsCam );
            InGameHudView.Instance.CommonMysteryBoxes += 1;
        }
        else
        {
            SoundManager.instance.PlaySound( "Sound/SoundFX/summon_camera_bump" );
            mysteryBox = InstantiateMysteryBox( "AwesomeMysteryBox", transform, offsetY, towardsCam );
        }

        return mysteryBox;
    }

    /// <summary>
    /// Spawns the box offsetY above the transform with a random rotation. The camera is only used
    /// when towardsCam is true.
    /// </summary>
    public GameObject InstantiateMysteryBox( string boxPrefabName, Transform transform, float offsetY = 1.3f, bool towardsCam = false, Camera theCam = null )
    {
        if ( theCam == null )
            theCam = Utils.GetMazeCamera();

        Vector3 vect = Random.insideUnitSphere;
        if ( vect.y < 0 )
            vect.y = -vect.y;

        Vector3 pos = transform.position + new Vector3( 0f, offsetY, 0f );

        GameObject mysteryBox = PoolManager.Instance.Instantiate( boxPrefabName, pos, Random.rotation );
        // The prefab must have a direct child named "Cube"; its scale is set to a third on every
        // spawn.
        Transform cube = mysteryBox.transform.FindChild("Cube");
        cube.localScale = new Vector3( 0.33f, 0.33f, 0.33f );
        // The launch is straight up at 20. With towardsCam, 5 units along the unit vector to the
        // camera are added, so a camera level with the box gives (0, 20, 5) in that direction.
        vect.x = 0;
        vect.y = 20;
        vect.z = 0;
        if ( towardsCam )
        {
            Vector3 vec = theCam.transform.position - pos;
            vec.Normalize();
            vect += vec * 5;

        }
        Rigidbody rb = mysteryBox.GetComponent<Rigidbody>();
        rb.velocity = vect;
        // Each spin component is in [0, 4], so boxes tumble differently.
        rb.angularVelocity = new Vector3( Random.value * 4, Random.value * 4, Random.value * 4 );

        return mysteryBox;
    }

    /// <summary>
    /// Run through a delayed call from SpawnGold, so the coin total rises one second after the
    /// coins are thrown.
    /// </summary>
    private void AddGoldWithDelay( int coins )
    {
        InGameHudView.Instance.Coins += coins;
    }

    private void SetQuestItem( string itemID )
    {
        InGameHudView.Instance.SetSpecialItem( itemID );
    }

    /// <summary>
    /// Gold text drifts +0.1 to +0.7 on x and z and sits at world height 2, whatever the source
    /// height. XP and HP text use negative offsets, so labels from the same spot separate.
    /// </summary>
    private void DisplayGoldWithDelay( int coins, Vector3 displayPos )
    {
        displayPos.x += Random.Range( 0.1f, 0.7f );
        displayPos.z += Random.Range( 0.1f, 0.7f );
        displayPos.y = 2.0f;

        PopText( "+" + coins.ToString(), 0.8f, _goldTextColor, displayPos, false, null, 0.6f, 0 );
    }

    /// <summary>
    /// A null or empty id does nothing. Otherwise the HUD gets the item after 1.5 s. The loot
    /// starts one unit up and one unit toward the maze camera, then flies at (0, 15, 0) plus twice
    /// that direction.
    /// </summary>
    public void DropQuestItem( Transform transform, string QuestItem )
    {
        if( string.IsNullOrEmpty(QuestItem ) )
        { 
            return;
        }
        FrameRateController.Instance.DeclareActivity();
        DOVirtual.DelayedCall( 1.5f, () => { SetQuestItem( QuestItem ); } );
        Vector3 vect = new Vector3( 0f, 1f, 0f );
        Vector3 pos = transform.position + new Vector3( 0f, 1f, 0f );
        Vector3 vec = Utils.GetMazeCameraGameObject().transform.position - pos;
        vec.Normalize();
        pos += vec;
        GameObject specialItemLoot = PoolManager.Instance.Instantiate( "QuestItemLoot", pos, transform.rotation );
        specialItemLoot.GetComponent<SpecialItemLootScript>().ItemId = QuestItem;
        vect.y = 15;
        vect += vec * 2f;
        Rigidbody rb = specialItemLoot.GetComponent<Rigidbody>();
        rb.velocity = vect;
    }

    /// <summary>
    /// Zero coins returns early, so no coins, text or HUD change happen.
    /// </summary>
    public void SpawnGold( int numGolds, Transform transform, float offsetY = 1f, float spawnVel = 10f, float velYScale = 2f )
    {
        if( numGolds == 0 )
        {
            return;
        }
        FrameRateController.Instance.DeclareActivity();
        // The coin count is numGolds / 20 clamped to [5, 15]. For example, 60 gives 3, which
        // becomes 5; 200 gives 10; 1000 gives 50, which becomes 15. Even 1 gold shows five coins.
        int num = System.Math.Min( System.Math.Max( 5, numGolds / 20 ), 15 );
        DOVirtual.DelayedCall( 1f, () => { AddGoldWithDelay( numGolds );} );

        // Vector3 is a struct, so the position is captured now. The text appears where the drop
        // happened even if the transform moves before the 0.1 s callback.
        Vector3 pos_tmp = transform.position;
        DOVirtual.DelayedCall( 0.1f, () => { DisplayGoldWithDelay( numGolds, pos_tmp ); } );
        for ( int i = 0; i < num; ++i )
        {
            // Flipping y keeps every coin in the upper hemisphere, so none is thrown downward. The
            // start point is jittered within 0.5 units.
            Vector3 vect = Random.insideUnitSphere;
            if ( vect.y < 0 )
                vect.y = -vect.y;

            Vector3 pos = transform.position + new Vector3( 0f, offsetY, 0f ) + vect * 0.5f;

            GameObject goldLoot = PoolManager.Instance.Instantiate( "SpinningCoin", pos, transform.rotation );

            // Horizontal speed is scaled by spawnVel and vertical by spawnVel * velYScale + 4.
            // With the defaults that is 10 and 24, so a y of 0.5 gives an upward speed of 12.
            float velFactor = spawnVel;
            vect.x *= velFactor;
            vect.y = vect.y * ( velFactor * velYScale + 4 );
            vect.z *= velFactor;
            Rigidbody rb = goldLoot.GetComponent<Rigidbody>();
            rb.velocity = vect;

            GameObject goldVisual = goldLoot.transform.Find("SpinningCoinVisual").gameObject;
            Animator animator = goldVisual.GetComponent<Animator>();
            // Speeds from 1 to 1.5 keep the coins from spinning in lockstep.
            animator.speed = ( 1f + Random.value * 0.5f );
        }
    }

    private void DisplayXpWithDelay( int xp, Vector3 displayPos )
    {
        displayPos.x += Random.Range( -0.7f, -0.1f );
        displayPos.z += Random.Range( -0.7f, -0.1f );
        displayPos.y = 1.5f;

        PopText( "+" + xp.ToString(), 0.8f, _xpTextColor, displayPos, false, null, 0.6f, 0 );
    }

    /// <summary>
    /// The firework moves onto the UI_FX layer under the object named "UIFXCamera", keeping its
    /// size. It goes back to the pool after 4 s.
    /// </summary>
    private void LaunchFireWorks( Vector3 pos )
    {
        GameObject fireWorks = PoolManager.Instance.Instantiate( "FXPrefabs/Firework2" );
        FrameRateController.Instance.DeclareActivity();
        fireWorks.layer = LayerMask.NameToLayer( "UI_FX" );
        Utils.KeepSizeButChangeParent( fireWorks.transform, GameObject.Find( "UIFXCamera" ).transform, pos );
        DOVirtual.DelayedCall( 4f, () => { DestroyLoot( fireWorks ); });
    }

    /// <summary>
    /// Three bursts fire at 0, 0.3 and 0.6 s, each at the position with the same index.
    /// </summary>
    public void DoFireWorks( bool sound = true )
    {
        if ( sound )
        {
            SoundManager.instance.PlaySound( "Sound/SoundFX/fireworks" );
        }
        float[] times = new float[] { 0f, .3f, .6f };
        Vector3[] positions = new Vector3[] { new Vector3( 0, 3.82f, 80 ), new Vector3( 2.37f, 2.36f, 80 ), new Vector3( -2.37f, 2.36f, 80 ), };

        for ( int i = 0; i < times.Length; i++ )
        {
            // A for-loop variable is shared by all lambdas. Without this copy, every callback
            // would read i as 3 and index past the arrays.
            int index = i;
            DOVirtual.DelayedCall( times[i], () => { LaunchFireWorks( positions[index] ); } );
        }
    }

    /// <summary>
    /// SpawnXP calls this after AddXp, so the level read here is the new one, and the challenge is
    /// updated with it. Fireworks are silent because the popup flow runs without their sound.
    /// </summary>
    public void LevelUpPopup()
    {
        int level = ProgressionManager.Instance.PlayerProgression.XpLevel.Value;
        var popup = PopUpManager.Instance.PushPopup( "LevelUpPopUp", 0, PopUpManager.EPopUpAnimation.ElasticFromBottom ) as LevelUpPopup;
        popup.InitializeText();
        DoFireWorks( false );
        ProgressionManager.Instance.PlayerData.Challenges.UpdateChallenge( "PlayerLevelUp", level );
    }

    // =========================================================
    // Function for spawning XP wherever you need it -------
    // =========================================================
    public void SpawnXP( int numXp, Transform transform, float offsetY = 1f, float spawnVel = 10f, float velYScale = 2f )
    {
        // AddXp reports whether a level was gained. Level and XP counters update at once, not
        // after a delay.
        bool shouldSendLevelUpEvent = ProgressionManager.Instance.PlayerProgression.AddXp( numXp );
        if ( shouldSendLevelUpEvent )
        {
            LevelUpPopup();
            InGameHudView.Instance.Level = (long)ProgressionManager.Instance.PlayerProgression.XpLevel;
        }
        InGameHudView.Instance.Xp = (long)ProgressionManager.Instance.PlayerData.Xp;

        // transform.position is read when the callback runs at 0.3 s, not now, so the text follows
        // the transform if it moves.
        DOVirtual.DelayedCall( 0.3f, () => { DisplayXpWithDelay( numXp, transform.position ); } );
        FrameRateController.Instance.DeclareActivity();
        // The orb count is numXp / 20 clamped to [1, 10]: 30 gives 1, 100 gives 5, 500 gives 10.
        // With no zero check, 0 XP still throws one orb.
        int num = System.Math.Min( System.Math.Max( 1, numXp / 20 ), 10 );
        for ( int i = 0; i < num; ++i )
        {

            Vector3 vect = Random.insideUnitSphere;
            if ( vect.y < 0 )
                vect.y = -vect.y;

            Vector3 pos = transform.position + new Vector3( 0, offsetY, 0 ) + vect * 0.5f;

            GameObject xpLoot = PoolManager.Instance.Instantiate( "XPLoot", pos, transform.rotation );

            float velFactor = spawnVel;
            vect.x *= velFactor;
            vect.y = vect.y * ( velFactor * velYScale + 4 );
            vect.z *= velFactor;
            Rigidbody rb = xpLoot.GetComponent<Rigidbody>();
            rb.velocity = vect;

            GameObject xpVisual = xpLoot.transform.Find( "XPLootVisual" ).gameObject;
            Animator animator = xpVisual.GetComponent<Animator>();
            animator.speed = ( 1f + Random.value * 0.5f );
        }
    }

    private void DisplayHpWithDelay( int hp, Vector3 displayPos )
    {
        displayPos.x += Random.Range( -0.7f, -0.1f );
        displayPos.z += Random.Range( -0.7f, -0.1f );
        displayPos.y = 1.5f;

        PopText( "+" + hp.ToString(), 0.8f, _hpTextColor, displayPos, false, null, 0.6f, 0 );
    }

    // =========================================================
    // Function for spawning HP wherever you need it -------
    // =========================================================
    public void SpawnHP( int numHp, Transform transform, float offsetY = 1f, float spawnVel = 10f, float velYScale = 2f, bool ensureFront = false, bool fromPlayer = false )
    {
        // HP is only added to the HUD outside an active arena.
        if(!ArenaScript.Instance.IsActive)
            InGameHudView.Instance.HpLeft += numHp;

        // The same [1, 10] clamp as XP, so 0 HP still spawns one pickup.
        int num = System.Math.Min( System.Math.Max( 1, numHp / 20 ), 10 );

        FrameRateController.Instance.DeclareActivity();
        DOVirtual.DelayedCall( 0.1f, () => { DisplayHpWithDelay( numHp, transform.position ); } );
        for ( int i = 0; i < num; ++i )
        {

            Vector3 vect = Random.insideUnitSphere;
            if ( vect.y < 0 )
                vect.y = -vect.y;

            Vector3 pos = transform.position + new Vector3( 0, offsetY, 0 ) + vect * 0.5f;

            // ensureFront pushes pickups toward the viewer. In an active arena the direction is +z
            // when fromPlayer and -z otherwise; outside it, the direction points to the maze
            // camera. The start moves 1.5 along it, and 2 is added to vect before scaling. With
            // direction (0, 0, 1) and spawnVel 10, that adds 20 to the z speed.
            if ( ensureFront )
            {
                Vector3 vec;
                if( ArenaScript.Instance.IsActive )
                {
                    if( fromPlayer )
                        vec = new Vector3( 0f, 0f, 1f);
                    else
                        vec = new Vector3(0f, 0f, -1f);
                }
                else
                {
                    vec = Utils.GetMazeCameraGameObject().transform.position - pos;
                }
                vec.Normalize();
                pos += vec * 1.5f;
                vect += vec * 2;
            }


            GameObject hpLoot = PoolManager.Instance.Instantiate( "HPLoot", pos, transform.rotation );

            float velFactor = spawnVel;
            vect.x *= velFactor;
            vect.y = vect.y * ( velFactor * velYScale + 4 );
            vect.z *= velFactor;
            Rigidbody rb = hpLoot.GetComponent<Rigidbody>();
            rb.velocity = vect;

            GameObject hpVisual = hpLoot.transform.Find( "HPLootVisual" ).gameObject;
            Animator animator = hpVisual.GetComponent<Animator>();
            animator.speed = ( 1f + Random.value * 0.5f );
        }
    }
    /// <summary>
    /// Unlike gold, the torch counter changes here, inside the 0.3 s delayed call.
    /// </summary>
    private void DisplayTorchsWithDelay( int torchs, Vector3 displayPos )
    {
        InGameHudView.Instance.TorchLeft += torchs;

        displayPos.x += Random.Range( 0.1f, 0.7f );
        displayPos.z += Random.Range( 0.1f, 0.7f );
        displayPos.y = 2.0f;

        PopText( "+" + torchs.ToString(), 0.8f, _torchsTextColor, displayPos, false, null, 0.6f, 0 ) ;
    }

    // =========================================================
    // Function for spawning Torchs wherever you need it -------
    // =========================================================
    public void SpawnTorchs( int num, Transform transform, float offsetY = 1f, float spawnVel = 10f, float velYScale = 2f )
    {
        DOVirtual.DelayedCall( 0.3f, () => { DisplayTorchsWithDelay( num, transform.position ); } );
        FrameRateController.Instance.DeclareActivity();
        for ( int i = 0; i < num; ++i )
        {

            Vector3 vect = Random.insideUnitSphere;
            if ( vect.y < 0 )
                vect.y = -vect.y;

            Vector3 pos = transform.position + new Vector3( 0f, offsetY, 0f ) + vect * 0.5f;

            GameObject torchLoot = PoolManager.Instance.Instantiate( "TorchLoot", pos, transform.rotation );

            float velFactor = spawnVel;
            vect.x *= velFactor;
            vect.y = vect.y * ( velFactor * velYScale + 4 );
            vect.z *= velFactor;
            Rigidbody rb = torchLoot.GetComponent<Rigidbody>();
            rb.velocity = vect;

            GameObject torchVisual = torchLoot.transform.Find( "SpinningFlameVisual" ).gameObject;
            Animator animator = torchVisual.GetComponent<Animator>();
            // Flames animate at 0.8 to 1.3, a little slower than coins.
            animator.speed = ( 0.8f + Random.value * 0.5f );
        }
    }

    // ================================================================
    // Function for spawning Specials loot wherever you need it -------
    // ================================================================
    public void SpawnSpecial( Transform transform, string ItemId )
    {
        // No physics is used here. The item appears 2 units up, has its scale reset to 1, and
        // tweens 3 more units up over 0.5 s with OutQuad.
        FrameRateController.Instance.DeclareActivity();

        Vector3 pos = transform.position + new Vector3( 0f, 2f, 0f );

        GameObject specialItemLoot = PoolManager.Instance.Instantiate( "SpecialItemLoot", pos, transform.rotation );
        specialItemLoot.GetComponent<SpecialItemLootScript>().ItemId = ItemId;

        pos.y += 3f;

        specialItemLoot.transform.localScale = new Vector3( 1, 1, 1 );

        specialItemLoot.transform.DOLocalMove( pos, 0.5f ).SetEase( Ease.OutQuad );

        specialItemLoot.GetComponent<SpecialItemLootScript>().ForceCameraAlign();
    }

    /// <summary>
    /// Loot goes back to PoolManager instead of being destroyed, so the next Instantiate can reuse
    /// it.
    /// </summary>
    private void DestroyLoot( GameObject obj )
    {
        PoolManager.Instance.Release( obj );
    }

    /// <summary>
    /// Returns the playing sequence. It returns null if the pool gives no object or the object
    /// lacks Text or PoppingTextScript. Without cam, the maze camera does the projection.
    /// </summary>
    public Sequence PopText( string text, float scale, Color color, Vector3 position, bool blink = false, GameObject cam = null, float duration = 0.6f, float screenOffsetY = 0 )
    {

        // Base on position of target, move towards the screen

        if ( cam == null )
            cam = Utils.GetMazeCameraGameObject();
        Camera localCam = cam.GetComponent<Camera>();

        var zone = Utils.GetCurrentPoppingTextZone();

        // Scale is doubled, and doubled again in the menu zone, where rise distances also double:
        // 0.8 becomes 1.6, then 3.2.
        scale *= 2;

        RectTransform theZone = zone.transform as RectTransform;
        float modScale = 1f;
        if ( zone == UIComponentManager.Instance.PoppingTextMenuZone )
        {
            modScale = 2;
            scale *= modScale;
        }

        // Viewport coordinates run 0 to 1. Subtracting 0.5 and multiplying by the zone size
        // centres them, so x 0.75 in an 800-wide zone gives 200.
        Vector2 screenPos = localCam.WorldToViewportPoint( position );

        Vector2 posOnScreen = new Vector2( theZone.rect.width * ( screenPos.x - 0.5f ), theZone.rect.height * ( screenPos.y - 0.5f ) + screenOffsetY );

        FrameRateController.Instance.DeclareActivity( 1f );
        GameObject gameObj = PoolManager.Instance.Instantiate( "PoppingText" );
        if ( gameObj == null )
            return null;

        // worldPositionStays is false, so the text takes local values under the zone instead of
        // keeping a world placement.
        gameObj.transform.SetParent( theZone, false );
        Text textComp = gameObj.GetComponent<Text>();

        if ( textComp == null )
            return null;

        // The string goes through Localize, so "+N" texts pass through it too.
        textComp.text = LocalizationManager.Instance.Localize( text );
        textComp.color = color;

        Sequence mySequence = DOTween.Sequence();
        var popTextComp = gameObj.GetComponent<PoppingTextScript>();
        if ( popTextComp == null )
            return null;

        popTextComp.SetColor( color, blink );

        // The text starts at 0.1 scale and bounces to full size in 0.2 s. At 0.1 s it rises 130
        // units times modScale. At duration it rises 43.3 more in 0.05 s and is released, so with
        // the defaults the text lives about 0.65 s.
        gameObj.transform.localScale = Vector3.one * 0.1f;

        RectTransform rt = gameObj.transform as RectTransform;

        rt.anchoredPosition = posOnScreen;
        mySequence.Insert( 0f, gameObj.transform.DOScale( Vector3.one * scale, 0.2f ).SetEase( Ease.OutBounce ) );
        mySequence.Insert( 0.1f, rt.DOAnchorPos( new Vector2( 0, 130 * modScale ), 0.2f ).SetRelative().SetEase( Ease.OutQuad ) );
        mySequence.Insert( duration, rt.DOAnchorPos( new Vector2( 0, 43.3f * modScale ), 0.05f ).SetRelative().SetEase( Ease.InQuad ).OnComplete( () => { DestroyLoot( gameObj ); } ) );
        mySequence.Play();

        return mySequence;
    }

    /// <summary>
    /// Orange for torches, yellow for gold, green for XP and red for HP.
    /// </summary>
    private Color _torchsTextColor = new Color( 1.0f, 0.5f, 0.0f );
    private Color _goldTextColor = new Color( 1.0f, 1f, 0.0f );
    private Color _xpTextColor = new Color( 0.0f, 1f, 0.0f );
    private Color _hpTextColor = new Color( 1.0f, 0f, 0.0f );


    /// <summary>
    /// DropMysteryBox tests only Rare and Common by name; StarBox takes its fallback branch.
    /// </summary>
    public enum MysteryBoxType
    {
        Common,
        Rare,
        StarBox
    }
}
