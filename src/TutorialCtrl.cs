/*
 * Runs scripted, step-by-step tutorials over the puzzle board as Unity coroutines, one per
 * tutorial id. Init fetches the panel and the TutorialInfo data, and StartTutorial then launches
 * the coroutine for that id. Each step shows a text page, a drag guide or a pointing arrow and
 * sets isWaitingNext; the coroutine polls that flag each frame until NextStep, a finished drag or
 * a watched button press clears it. The finger and the bobbing arrow move only when other code
 * calls Tick, and each script ends by re-enabling dragging, switching to the in-game panel and
 * resuming normal play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialCtrl : MonoBehaviour
{
    /// <summary>
    /// Supplies the id, the page data handed to the panel with an index, the arrow paths that
    /// ShowInputGuide reads, and the transform paths that pointing steps look up.
    /// </summary>
    public TutorialInfo tutorialInfo;
    /// <summary>
    /// Hand sprite that DragAndDropTick moves along the spawned arrows of a drag guide.
    /// </summary>
    public exSprite finger;
    public exTextureInfo fingerTI;
    public exSprite pointArrow;
    /// <summary>
    /// Its Step value is the interpolation ratio for the finger's current leg between two arrows,
    /// and it restarts at every leg.
    /// </summary>
    public exTimebasedCurve fingerCurve;
    /// <summary>
    /// Its Step value is multiplied by arrowPopDist to bob the pointing arrow up and down.
    /// </summary>
    public exTimebasedCurve arrowPopCurve;
    public exSprite guideMask;
    public float arrowPopDist;

    /// <summary>
    /// True while a drag guide is live. Tick runs the finger animation and the drop check only
    /// while it is set, and DragAndDropCtrl clears it when an item lands on a target.
    /// </summary>
    private bool isShowingGuide = false;
    /// <summary>
    /// Set by ShowPointArrow and cleared only by HidePointArrow; it gates the vertical bob in Tick.
    /// </summary>
    private bool isPointingArrow = false;
    /// <summary>
    /// Y of the arrow right after placement, so each bob frame is offset from a fixed base instead
    /// of accumulating.
    /// </summary>
    private float arrowInitY;

    protected ArrowInfo curArrowInfo;
    /// <summary>
    /// Index of the arrow the finger is heading for. It can run one past the end and is wrapped
    /// back to 0 by DragAndDropTick.
    /// </summary>
    protected int arrowIndex;
    /// <summary>
    /// Spawned sprites in path order. CloseDragAndDrop returns them to the pool, but the list
    /// itself is only cleared by the next ShowInputGuide.
    /// </summary>
    protected List<exSprite> arrows = new List<exSprite>();
    /// <summary>
    /// Endpoints of the finger's current leg in local space. targetPos is first set on the first
    /// tick of a guide, not in ShowInputGuide.
    /// </summary>
    protected Vector3 startPos = Vector3.zero;
    protected Vector3 targetPos = Vector3.zero;
    /// <summary>
    /// Board-local centers of the drop cells; landing the dragged item on any one of them finishes
    /// the guide.
    /// </summary>
    protected Vector3[] dragToTarget;

    /// <summary>
    /// Not saved by Unity serialization; Init looks it up at runtime.
    /// </summary>
    [System.NonSerialized]
    public TutorialPanelCtrl tutorialUICtrl;
    /// <summary>
    /// -1 means no tutorial, and StartTutorial starts nothing for it.
    /// </summary>
    protected int curTutorialID = -1;

    protected TutorialType curTutorialType;
    /// <summary>
    /// Gate for every wait loop. It is set by ShowTutorialDesc, ShowTutorialDescWithImage,
    /// ShowInputGuide and AddEvent, and cleared by NextStep, CloseDragAndDrop and BtnEvent.
    /// </summary>
    protected bool isWaitingNext = false;

    /// <summary>
    /// Hides both guide sprites so nothing shows before a step asks for it. guideMask is optional,
    /// so only it is null-checked.
    /// </summary>
    private void Awake()
    {
        finger.enabled = false;
        pointArrow.enabled = false;
        if( guideMask ) {
            guideMask.enabled = false; 
        }
    }

    /// <summary>
    /// Must run before StartTutorial, because the steps use tutorialUICtrl and tutorialInfo. A null
    /// _info keeps the earlier data and id.
    /// </summary>
    public void Init( TutorialInfo _info )
    {
        tutorialUICtrl = exGameUtility.SafeFind<TutorialPanelCtrl>( "ui/TutorialPanel" );
        if( _info ) {
            tutorialInfo = _info;
            curTutorialID = _info.id;
        }
    }

    /// <summary>
    /// Ids outside 0 to 10, including the default -1, fall through the switch and start no
    /// coroutine.
    /// </summary>
    public void StartTutorial()
    {
        switch( curTutorialID )
        {
            case 0:
                StartCoroutine( RunTutorial0() );
                break;
            case 1:
                StartCoroutine( RunTutorial1() );
                break;
            case 2:
                StartCoroutine( RunTutorial2() );
                break;
            case 3:
                StartCoroutine( RunTutorial3() );
                break;
            case 4:
                StartCoroutine( RunTutorial4() );
                break;
            case 5:
                StartCoroutine( RunTutorial5() );
                break;
            case 6:
                StartCoroutine( RunTutorial6() );
                break;
            case 7:
                StartCoroutine( RunTutorial7() );
                break;
            case 8:
                StartCoroutine( RunTutorial8() );
                break;
            case 9:
                StartCoroutine( RunTutorial9() );
                break;
            case 10:
                StartCoroutine( RunTutorial10() );
                break;
        }
    }


    /// <summary>
    /// Advances a text step. It hides the panel and both guide sprites, then clears the flag the
    /// coroutine is polling, so a script that still wants the pointing arrow afterwards has to show
    /// it again.
    /// </summary>
    public void NextStep()
    {
        HideTutorialDesc();
        isWaitingNext = false;
    }

    /// <summary>
    /// Longest script: text pages alternate with three drag guides. After each guide it waits for
    /// the drop and then for board.IsStable, so the next page appears only once the board has
    /// settled. Guide indices 0, 1 and 2 select entries of tutorialInfo.arrows.
    /// </summary>
    IEnumerator RunTutorial0()
    {
        Board board = GameStage.inst.board;

        ShowTutorialDesc( 0 );
        while( isWaitingNext ) {
            yield return 0;
        }
        ShowTutorialDesc( 1 );
        while( isWaitingNext ) {
            yield return 0;
        }

        int2[] targets1 = new int2[] { new int2( 1, 2 ) };
        ShowInputGuide( 0, targets1 );
        while( isWaitingNext ) {
            yield return 0;
        }
        // A finished drag only means the item reached a target cell; the board can still be
        // resolving it.
        while( !board.IsStable() ) {
            yield return 0;
        }

        ShowTutorialDesc( 2 );
        while( isWaitingNext ) {
            yield return 0;
        }
        int2[] targets2 = new int2[] { new int2( 1, 2 ) };
        ShowInputGuide( 1, targets2 );
        while( isWaitingNext ) {
            yield return 0;
        }
        while( !board.IsStable() ) {
            yield return 0;
        }

        ShowTutorialDesc( 3 );
        while( isWaitingNext ) {
            yield return 0;
        }

        // This one page uses the panel's image variant.
        ShowTutorialDescWithImage( 4 );
        while (isWaitingNext) {
            yield return 0;
        }

        ShowTutorialDesc( 5 );
        while (isWaitingNext) {
            yield return 0;
        }
        ShowTutorialDesc( 6 );
        while( isWaitingNext ) {
            yield return 0;
        }
        // Two drop targets; dropping on either cell ends this guide.
        int2[] targets3 = new int2[] { new int2( 3, 5 ), new int2( 2, 6 ) };
        ShowInputGuide( 2, targets3 );
        while( isWaitingNext ) {
            yield return 0;
        }
        while( !board.IsStable() ) {
            yield return 0;
        }
        ShowTutorialDesc( 7 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 8 );
        while( isWaitingNext ) {
            yield return 0;
        }
        ShowTutorialDesc( 9 );
        while( isWaitingNext ) {
            yield return 0;
        }
        // Waits for the board to settle here even though the step before it only showed text.
        while( !board.IsStable() ) {
            yield return 0;
        }

        ShowTutorialDesc( 10 );
        // Each pointing step looks up a transform by its configured path, so pointArrowTargetPath
        // needs entries 0 and 1 for this script.
        Transform pointTarget0 = exGameUtility.SafeFind<Transform>( tutorialInfo.pointArrowTargetPath[0] );
        ShowPointArrow( pointTarget0 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 11 );
        Transform pointTarget1 = exGameUtility.SafeFind<Transform>( tutorialInfo.pointArrowTargetPath[1] );
        ShowPointArrow( pointTarget1 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 12 );
        while( isWaitingNext ) {
            yield return 0;
        }
        // Shared ending: hide the panel and guide sprites, unlock dragging on every cell, show the
        // in-game panel and resume normal play.
        HideTutorialDesc();
        board.ItemDraggableAll( true );
        GameStage.inst.ui.GoTo( GameStageUI.PanelType.InGame );
        GameStage.inst.GameNormal();
    }

    /// <summary>
    /// Text pages with one pointing step at the first configured target and no drag guide, followed
    /// by the same ending as the other scripts.
    /// </summary>
    IEnumerator RunTutorial1()
    {
        Board board = GameStage.inst.board;

        ShowTutorialDesc( 0 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 1 );
        Transform pointTarget0 = exGameUtility.SafeFind<Transform>( tutorialInfo.pointArrowTargetPath[0] );
        ShowPointArrow( pointTarget0 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 2 );
        while (isWaitingNext) {
            yield return 0;
        }

        ShowTutorialDesc( 3 );
        while (isWaitingNext) {
            yield return 0;
        }
        HideTutorialDesc();
        board.ItemDraggableAll( true );
        GameStage.inst.ui.GoTo( GameStageUI.PanelType.InGame );
        GameStage.inst.GameNormal();
    }

    /// <summary>
    /// Two pages, one drag guide onto cell (1,2), then a page that points at the first configured
    /// target.
    /// </summary>
    IEnumerator RunTutorial2()
    {
        Board board = GameStage.inst.board;

        ShowTutorialDesc( 0 );
        while( isWaitingNext ) {
            yield return 0;
        }
        ShowTutorialDesc( 1 );
        while( isWaitingNext ) {
            yield return 0;
        }
        int2[] targets1 = new int2[] { new int2( 1, 2 ) };
        ShowInputGuide( 0, targets1 );
        while( isWaitingNext ) {
            yield return 0;
        }
        while( !board.IsStable() ) {
            yield return 0;
        }

        ShowTutorialDesc( 2 );
        while (isWaitingNext) {
            yield return 0;
        }

        ShowTutorialDesc( 3 );
        Transform pointTarget0 = exGameUtility.SafeFind<Transform>( tutorialInfo.pointArrowTargetPath[0] );
        ShowPointArrow( pointTarget0 );
        while (isWaitingNext) {
            yield return 0;
        }
        HideTutorialDesc();
        board.ItemDraggableAll( true );
        GameStage.inst.ui.GoTo( GameStageUI.PanelType.InGame );
        GameStage.inst.GameNormal();
    }

    /// <summary>
    /// Same shape as RunTutorial2, but the drag guide targets cell (2,2).
    /// </summary>
    IEnumerator RunTutorial3()
    {
        Board board = GameStage.inst.board;

        ShowTutorialDesc( 0 );
        while( isWaitingNext ) {
            yield return 0;
        }
        ShowTutorialDesc( 1 );
        while( isWaitingNext ) {
            yield return 0;
        }
        int2[] targets1 = new int2[] { new int2( 2, 2 ) };
        ShowInputGuide( 0, targets1 );
        while( isWaitingNext ) {
            yield return 0;
        }
        while( !board.IsStable() ) {
            yield return 0;
        }

        ShowTutorialDesc( 2 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 3 );
        Transform pointTarget0 = exGameUtility.SafeFind<Transform>( tutorialInfo.pointArrowTargetPath[0] );
        ShowPointArrow( pointTarget0 );
        while (isWaitingNext) {
            yield return 0;
        }
        HideTutorialDesc();
        board.ItemDraggableAll( true );
        GameStage.inst.ui.GoTo( GameStageUI.PanelType.InGame );
        GameStage.inst.GameNormal();
    }

    /// <summary>
    /// Points at a fixed world position instead of a looked-up transform. ShowPointArrow moves the
    /// sprite 80 units lower, so it sits at (0,-180,0).
    /// </summary>
    IEnumerator RunTutorial4()
    {
        Board board = GameStage.inst.board;

        ShowTutorialDesc( 0 );
        ShowPointArrow( new Vector3( 0, -100, 0 ) );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 1 );
        while (isWaitingNext) {
            yield return 0;
        }
        // After the second page, a single drag guide onto cell (5,3).
        int2[] targets1 = new int2[] { new int2( 5, 3 ) };
        ShowInputGuide( 0, targets1 );
        while( isWaitingNext ) {
            yield return 0;
        }
        while( !board.IsStable() ) {
            yield return 0;
        }

        ShowTutorialDesc( 2 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 3 );
        while( isWaitingNext ) {
            yield return 0;
        }
        HideTutorialDesc();
        board.ItemDraggableAll( true );
        GameStage.inst.ui.GoTo( GameStageUI.PanelType.InGame );
        GameStage.inst.GameNormal();
    }

    /// <summary>
    /// Points at the first configured target on the opening page, then shows three more text pages.
    /// </summary>
    IEnumerator RunTutorial5()
    {
        Board board = GameStage.inst.board;

        ShowTutorialDesc( 0 );
        Transform pointTarget0 = exGameUtility.SafeFind<Transform>( tutorialInfo.pointArrowTargetPath[0] );
        ShowPointArrow( pointTarget0 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 1 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 2 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 3 );
        while (isWaitingNext) {
            yield return 0;
        }
        HideTutorialDesc();
        board.ItemDraggableAll( true );
        GameStage.inst.ui.GoTo( GameStageUI.PanelType.InGame );
        GameStage.inst.GameNormal();
    }

    /// <summary>
    /// Runs only while the first hero spell reports usage above zero. Otherwise it waits one frame
    /// and goes straight to the in-game panel, skipping the ItemDraggableAll(true) inside the
    /// branch.
    /// </summary>
    IEnumerator RunTutorial6()
    {
        if( GameStage.inst.heroDisplay.spells[0].GetCurUsage() > 0 ) {
            Board board = GameStage.inst.board;

            ShowTutorialDesc( 0 );
            while( isWaitingNext ) {
                yield return 0;
            }

            ShowTutorialDesc( 1 );
            Transform pointTarget0 = exGameUtility.SafeFind<Transform>( tutorialInfo.pointArrowTargetPath[0] );
            ShowPointArrow( pointTarget0 );
            while (isWaitingNext) {
                yield return 0;
            }
            // NextStep hid the arrow when page 1 was dismissed, so it is shown again over the same
            // target for the button step.
            ShowPointArrow( pointTarget0 );

            // Now the step waits for a press on the spell's button: AddEvent sets the flag and
            // BtnEvent clears it. Board dragging is switched off while the press is awaited.
            exUIButton btn = GameStage.inst.heroDisplay.spells[0].GetComponent<exUIButton>();
            AddEvent( btn );
            board.ItemDraggableAll( false );
            while( isWaitingNext ) {
                yield return 0;
            }
            HidePointArrow();
            RemoveEvent( btn );

            // A fixed 1.5-second pause after the press, then the script waits until the board
            // settles.
            yield return new WaitForSeconds(1.5f);

            while( !board.IsStable() ) {
                yield return 0;
            }

            ShowTutorialDesc( 2 );
            while( isWaitingNext ) {
                yield return 0;
            }
            ShowTutorialDesc( 3 );
            while( isWaitingNext ) {
                yield return 0;
            }
            HideTutorialDesc();
            board.ItemDraggableAll( true );
        }
        // Both the full and the skipped path wait one frame before switching the UI.
        yield return 0;
        GameStage.inst.ui.GoTo( GameStageUI.PanelType.InGame );
        GameStage.inst.GameNormal();
    }

    /// <summary>
    /// Two pages, a drag guide onto cell (4,3), then two closing pages.
    /// </summary>
    IEnumerator RunTutorial7()
    {
        Board board = GameStage.inst.board;

        ShowTutorialDesc( 0 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 1 );
        while( isWaitingNext ) {
            yield return 0;
        }
        int2[] targets1 = new int2[] { new int2( 4, 3 ) };
        ShowInputGuide( 0, targets1 );
        while( isWaitingNext ) {
            yield return 0;
        }
        while( !board.IsStable() ) {
            yield return 0;
        }

        ShowTutorialDesc( 2 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 3 );
        while (isWaitingNext) {
            yield return 0;
        }
        HideTutorialDesc();
        board.ItemDraggableAll( true );
        GameStage.inst.ui.GoTo( GameStageUI.PanelType.InGame );
        GameStage.inst.GameNormal();
    }

    /// <summary>
    /// Points at the first configured target, shows two more pages, runs a drag guide onto cell
    /// (2,2), then shows two closing pages.
    /// </summary>
    IEnumerator RunTutorial8()
    {
        Board board = GameStage.inst.board;

        ShowTutorialDesc( 0 );
        Transform pointTarget0 = exGameUtility.SafeFind<Transform>( tutorialInfo.pointArrowTargetPath[0] );
        ShowPointArrow( pointTarget0 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 1 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 2 );
        while (isWaitingNext) {
            yield return 0;
        }

        int2[] targets1 = new int2[] { new int2( 2, 2 ) };
        ShowInputGuide( 0, targets1 );
        while( isWaitingNext ) {
            yield return 0;
        }
        while( !board.IsStable() ) {
            yield return 0;
        }

        ShowTutorialDesc( 3 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 4 );
        while( isWaitingNext ) {
            yield return 0;
        }
        HideTutorialDesc();
        board.ItemDraggableAll( true );
        GameStage.inst.ui.GoTo( GameStageUI.PanelType.InGame );
        GameStage.inst.GameNormal();
    }

    /// <summary>
    /// Fixed pointing position (-80,-180,0); with the 80-unit offset the sprite sits at
    /// (-80,-260,0).
    /// </summary>
    IEnumerator RunTutorial9()
    {
        Board board = GameStage.inst.board;

        ShowTutorialDesc( 0 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 1 );
        ShowPointArrow( new Vector3( -80, -180, 0 ) );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 2 );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 3 );
        while( isWaitingNext ) {
            yield return 0;
        }
        HideTutorialDesc();
        board.ItemDraggableAll( true );
        GameStage.inst.ui.GoTo( GameStageUI.PanelType.InGame );
        GameStage.inst.GameNormal();
    }

    /// <summary>
    /// Fixed pointing position whose sprite ends at (-80,-340,0), then a drag guide with two drop
    /// cells, then a page pointing at the first configured target.
    /// </summary>
    IEnumerator RunTutorial10()
    {
        Board board = GameStage.inst.board;

        ShowTutorialDesc( 0 );
        ShowPointArrow( new Vector3( -80, -260, 0 ) );
        while( isWaitingNext ) {
            yield return 0;
        }

        ShowTutorialDesc( 1 );
        while( isWaitingNext ) {
            yield return 0;
        }

        int2[] targets1 = new int2[] { new int2( 3, 2 ), new int2( 4, 1 ) };
        ShowInputGuide( 0, targets1 );
        while( isWaitingNext ) {
            yield return 0;
        }
        while( !board.IsStable() ) {
            yield return 0;
        }

        ShowTutorialDesc( 2 );
        while( isWaitingNext ) {
            yield return 0;
        }
        ShowTutorialDesc( 3 );
        Transform pointTarget0 = exGameUtility.SafeFind<Transform>( tutorialInfo.pointArrowTargetPath[0] );
        ShowPointArrow( pointTarget0 );
        while (isWaitingNext) {
            yield return 0;
        }
        HideTutorialDesc();
        board.ItemDraggableAll( true );
        GameStage.inst.ui.GoTo( GameStageUI.PanelType.InGame );
        GameStage.inst.GameNormal();
    }

    /// <summary>
    /// Sets the flag before filling the panel, so the wait loop that follows the call blocks until
    /// NextStep.
    /// </summary>
    private void ShowTutorialDesc( int _index )
    {
        isWaitingNext = true;
        tutorialUICtrl.Init( tutorialInfo, _index );
    }
    private void ShowTutorialDescWithImage( int _index)
    {
        isWaitingNext = true;
        tutorialUICtrl.InitWithImage( tutorialInfo, _index );
    }
    /// <summary>
    /// Called by NextStep and by each script's ending. It disables sprites only and leaves the
    /// animation flags unchanged.
    /// </summary>
    private void HideTutorialDesc()
    {
        tutorialUICtrl.Hide();
        finger.enabled = false;
        pointArrow.enabled = false;
    }

    /// <summary>
    /// Maps a direction index to a z rotation in degrees: 0 gives 0, 1 gives -90, 2 gives -180 and
    /// 3 gives -270.
    /// </summary>
    private int GetDirectionAngle( int _direction )
    {
        return -(_direction * 90);
    }

    /// <summary>
    /// Ends a drag guide. It unmasks every cell, hides the finger, despawns each arrow, and clears
    /// the flag so the waiting coroutine goes on to its IsStable wait.
    /// </summary>
    public void CloseDragAndDrop()
    {
        Board board = GameStage.inst.board;

        board.MaskAll( false );
        finger.enabled = false;

        for( int i = 0; i < arrows.Count; ++i ) {
            GameStagePoolMng.inst.DespawnArrow( arrows[i] );
        }
        isWaitingNext = false;
    }

    /// <summary>
    /// Sets up a drag guide from tutorialInfo.arrows[_index]. It dims the board, then masks and
    /// locks every cell before spawning one arrow per path entry at its grid center. The first
    /// entry is the drag source, the only cell unmasked and made draggable; the last entry is
    /// unmasked as the destination. With a single entry only the source branch runs.
    /// </summary>
    public void ShowInputGuide( int _index, int2[] _targetLocs )
    {
        isShowingGuide = true;
        isWaitingNext = true;

        arrowIndex = 0;
        curArrowInfo = tutorialInfo.arrows[_index];
        // Drop targets come from the caller, separate from the path, and can be more than one
        // cell.
        dragToTarget = GetTargetsPos( _targetLocs );

        Board board = GameStage.inst.board;
        board.FadeInMask( 0.1f );
        board.MaskAll( true );
        // Locking every cell first means that, after the loop, only the first path cell can be
        // dragged.
        board.ItemDraggableAll( false );

        arrows.Clear();
        for( int i = 0; i < curArrowInfo.arrowList.Count; ++i )
        {
            ArrowInfo.ArrowGrid arrowGrid = curArrowInfo.arrowList[i];
            int2 currentLoc = arrowGrid.pos;
            Vector2 gridCenter = GameStage.inst.board.GridCenter( currentLoc.x, currentLoc.y );
            Vector3 location = new Vector3( gridCenter.x, gridCenter.y, 0 );
            exSprite newArrow = GameStagePoolMng.inst.SpawnArrow( location );
            newArrow.textureInfo = GameStage.inst.assetMng.GetArrowTexture( arrowGrid.type );
            // Example: direction 1 turns the arrow to z = -90.
            newArrow.transform.localEulerAngles = new Vector3( 0, 0, GetDirectionAngle( arrowGrid.direction ) );
            newArrow.depth = 4f;

            if( i == 0 )
            {
                board.SetMask( currentLoc.x, currentLoc.y, false );
                board.SetItemDraggable( currentLoc.x, currentLoc.y, true );

                // Putting the finger exactly on the first arrow makes the first DragAndDropTick
                // treat it as arrived and start the first leg.
                startPos = newArrow.transform.localPosition;
                finger.transform.localPosition = startPos;
            }
            else if( i == curArrowInfo.arrowList.Count - 1 )
            {
                board.SetMask( currentLoc.x, currentLoc.y, false );
            }

            arrows.Add( newArrow );
        }
        fingerCurve.Start( true, -1f );
        finger.enabled = true;
    }

    /// <summary>
    /// The Vector2 from GridCenter becomes a Vector3 with z = 0.
    /// </summary>
    private Vector3[] GetTargetsPos( int2[] _targetLocs )
    {
        Vector3[] targetsPos = new Vector3[_targetLocs.Length];
        for( int i = 0; i < targetsPos.Length; ++i ) {
            targetsPos[i] = GameStage.inst.board.GridCenter( _targetLocs[i].x, _targetLocs[i].y );
        }
        return targetsPos;
    }

    /// <summary>
    /// Moves the finger one step along the arrow path per Tick. The arrows list must hold at least
    /// one sprite, since it is indexed without a check. Trace with three arrows: start on arrow 0,
    /// then advance and glide 0 to 1, then 1 to 2; on arriving at 2 the index passes the end and
    /// the tick returns; the next tick wraps to 0, snaps the finger back and repeats.
    /// </summary>
    public void DragAndDropTick()
    {
        // The wrap restarts the loop with the finger on the first arrow, so the arrival check
        // below fires at once and starts the first leg.
        if( arrowIndex > arrows.Count - 1 )
        {
            arrowIndex = 0;
            finger.transform.localPosition = arrows[arrowIndex].transform.localPosition;
            fingerCurve.Start( true, -1f );
        }

        // Unity's Vector3 == compares approximately, so the finger counts as arrived once the
        // curve ratio brings it close enough to the arrow.
        if( finger.transform.localPosition == arrows[arrowIndex].transform.localPosition )
        {
            ++arrowIndex;
            // Past the last arrow the finger holds still for this tick, and the wrap above runs on
            // the next one.
            if (arrowIndex > arrows.Count - 1) {
                return;
            }
            startPos = finger.transform.localPosition;
            targetPos = arrows[arrowIndex].transform.localPosition;
            fingerCurve.Start( true, -1f );
        }

        // This is a linear interpolation by the curve value. For example, from x=0 toward x=100
        // with a ratio of 0.25 the result is nextX=25. The curve steps once per tick.
        float ratio = fingerCurve.Step();
        float nextX = startPos.x + (targetPos.x - startPos.x) * ratio;
        float nextY = startPos.y + (targetPos.y - startPos.y) * ratio;

        finger.transform.localPosition = new Vector3( nextX, nextY, finger.transform.localPosition.z );
    }

    /// <summary>
    /// Checks the dragged item once it is in the Falldown state. If it lies on any target center
    /// the guide ends; otherwise the mask is rebuilt around the cell it now occupies.
    /// </summary>
    public void DragAndDropCtrl()
    {
        Board board = GameStage.inst.board;

        if( board.curDragItem != null )
        {
            Item dragItem = board.curDragItem;
            if( dragItem.state == Item.State.Falldown ) 
            {
                for( int i = 0; i < dragToTarget.Length; ++i )
                {
                    // Uses the same approximate Vector3 equality, so the item must come to rest on
                    // the center of a target cell.
                    if( dragItem.transform.localPosition == dragToTarget[i] )
                    {
                        isShowingGuide = false;
                        CloseDragAndDrop();
                        return;
                    }
                }
                // A miss: mask every cell again and reveal only the item's current cell.
                board.MaskAll( true );
                board.SetMask( dragItem.grid.row, dragItem.grid.col, false );
            }
        }
    }

    /// <summary>
    /// A null button registers nothing and leaves the flag as it was; otherwise the flag is set
    /// first so that the caller's wait loop blocks until the press.
    /// </summary>
    public void AddEvent( exUIButton _btn )
    {
        if( _btn ) {
            isWaitingNext = true;
            _btn.AddEventListener( "onPressDown", BtnEvent, false );
        }
    }

    /// <summary>
    /// Must receive the same button used with AddEvent, so that BtnEvent stops firing after the
    /// step.
    /// </summary>
    public void RemoveEvent( exUIButton _btn )
    {
        if( _btn ) {
            _btn.RemoveEventListener( "onPressDown", BtnEvent, false );
        }
    }

    /// <summary>
    /// Releases the waiting step on press-down and stops the event from propagating any further.
    /// </summary>
    public void BtnEvent( exUIEvent _event )
    {
        isWaitingNext = false;
        _event.StopPropagation();
    }

    /// <summary>
    /// Not a Unity message, so the owner has to call it each frame. Every call steps each active
    /// curve exactly once.
    /// </summary>
    public void Tick()
    {
        if( isShowingGuide )
        {
            DragAndDropTick();
            DragAndDropCtrl();
        }

        if( isPointingArrow ) {
            float popCur = arrowPopCurve.Step();
            // Example: arrowInitY = -180, arrowPopDist = 20 and a curve value of 0.5 give y =
            // -170.
            float arrowMovePosY = arrowInitY + ( arrowPopDist * popCur );
            pointArrow.transform.position = new Vector3( pointArrow.transform.position.x, arrowMovePosY, pointArrow.transform.position.z );
        }
    }

    public enum TutorialType
    {
        None,

        Open_Tutorial,
        Explain_Drag,
        Complete_Drag,
        Failure_Drag,
        End_Drag,
        Hide_TutorialText,
        Complete_Tutorial,
    }

    /// <summary>
    /// Uses the target's world position, not its local position.
    /// </summary>
    private void ShowPointArrow( Transform _target )
    {
        ShowPointArrow( _target.position );
    }

    private void ShowPointArrow( Vector3 _pos )
    {
        pointArrow.enabled = true;
        // Places the sprite 80 units below the point. Example: (0,-100,0) becomes (0,-180,0).
        pointArrow.transform.position = _pos - new Vector3( 0, 80 );
        arrowPopCurve.Start( true, -1f );

        isPointingArrow = true;
        // Recorded after the offset, so the bob in Tick moves around the placed position.
        arrowInitY = pointArrow.transform.position.y;
    }

    /// <summary>
    /// The only place that clears isPointingArrow, which stops the bob in Tick.
    /// </summary>
    private void HidePointArrow()
    {
        pointArrow.enabled = false;
        isPointingArrow = false;
    }
}
