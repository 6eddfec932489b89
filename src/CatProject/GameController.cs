/*
 * Drives the top-level game flow: a state machine over GamePart steps through Login, Lobby,
 * PveBattle and PvpBattle, each served by its own sub-controller. Entering a part creates and
 * starts a fresh sub-controller, each frame forwards Update to it, and leaving the part disposes
 * it. Parts change when a msg_change_game_part message arrives through MSG. Start defers all
 * wiring until AssetManager finishes initializing, and End undoes that wiring and the subscription
 * made in the constructor.
 */
using System;
using Summoner;

namespace CatProject
{
    /// <summary>
    /// 游戏流程、状态控制器
    /// </summary>
    public class GameController : BaseController
    {
        /// <summary>
        /// The current part's sub-controller. It is replaced on each enter, and after an exit it
        /// still refers to the disposed one until the next enter.
        /// </summary>
        BaseController _curController = null;
        FsmLitFactory<GamePart> _fsm = null;

        /// <summary>
        /// ctor构造函数
        /// </summary>
        public GameController()
        {
            _model = new GameModel();
            _view = new GameView();
            _fsm = new FsmLitFactory<GamePart>();
            // Subscribed here and removed only in End.
            MSG.AddListener<GamePart>(GameMsgEnum.msg_change_game_part.ToString(), OnMsgChangeGamePart);
        }

        #region Method
        public override void Start()
        {
            // The model and view are started, and the states wired, only when the asset callback
            // runs. Update still calls base.Update and _fsm.Update before then.
            AssetManager.Init(() =>
            {
                base.Start();
                _fsm[GamePart.Login].onEnterAction = OnEnterLogin;
                _fsm[GamePart.Login].onUpdateAction = OnUpdateLogin;
                _fsm[GamePart.Login].onExitAction = OnExitLogin;

                _fsm[GamePart.Lobby].onEnterAction = OnEnterLobby;
                _fsm[GamePart.Lobby].onUpdateAction = OnUpdateLobby;
                _fsm[GamePart.Lobby].onExitAction = OnExitLobby;

                _fsm[GamePart.PveBattle].onEnterAction = OnEnterPveBattle;
                _fsm[GamePart.PveBattle].onUpdateAction = OnUpdatePveBattle;
                _fsm[GamePart.PveBattle].onExitAction = OnExitPveBattle;

                _fsm[GamePart.PvpBattle].onEnterAction = OnEnterPvpBattle;
                _fsm[GamePart.PvpBattle].onUpdateAction = OnUpdatePvpBattle;
                _fsm[GamePart.PvpBattle].onExitAction = OnExitPvpBattle;

                // Entering Login runs OnEnterLogin, which creates the first sub-controller.
                _fsm.Start(GamePart.Login);
            });
        }

        private void OnEnterLogin()
        {
            _curController = new LoginController();
            _curController.Start();
        }

        private void OnUpdateLogin()
        {
            _curController.Update();
        }

        private void OnExitLogin()
        {
            // Exit disposes the sub-controller without calling End; only GameController.End calls
            // End on the current one.
            _curController.Dispose();
        }

        private void OnEnterLobby()
        {
            _curController = new LobbyController();
            _curController.Start();
        }

        private void OnUpdateLobby()
        {
            _curController.Update();
        }

        private void OnExitLobby()
        {
            _curController.Dispose();
        }

        private void OnEnterPveBattle()
        {
            _curController = new PveBattleController();
            _curController.Start();
        }

        private void OnUpdatePveBattle()
        {
            _curController.Update();
        }

        private void OnExitPveBattle()
        {
            _curController.Dispose();
        }

        private void OnEnterPvpBattle()
        {
            _curController = new PvpBattleController();
            _curController.Start();
        }

        private void OnUpdatePvpBattle()
        {
            _curController.Update();
        }

        private void OnExitPvpBattle()
        {
            _curController.Dispose();
        }

        /// <summary>
        /// Any part can be requested at any time; the payload goes to the state machine unchanged.
        /// </summary>
        private void OnMsgChangeGamePart(GamePart part)
        {
            _fsm.ChangeState(part);
        }

        public override void Update()
        {
            base.Update();
            _fsm.Update();
        }

        /// <summary>
        /// Shutdown order: the current sub-controller ends first, then the model and view, then the
        /// listener and every state action are removed, and finally the machine itself ends.
        /// </summary>
        public override void End()
        {
            if (_curController != null)
            {
                _curController.End();
            }
            base.End();
            MSG.RemoveListener<GamePart>(GameMsgEnum.msg_change_game_part.ToString(), OnMsgChangeGamePart);
            _fsm[GamePart.Login].onEnterAction -= OnEnterLogin;
            _fsm[GamePart.Login].onUpdateAction -= OnUpdateLogin;
            _fsm[GamePart.Login].onExitAction -= OnExitLogin;

            _fsm[GamePart.Lobby].onEnterAction -= OnEnterLobby;
            _fsm[GamePart.Lobby].onUpdateAction -= OnUpdateLobby;
            _fsm[GamePart.Lobby].onExitAction -= OnExitLobby;

            _fsm[GamePart.PveBattle].onEnterAction -= OnEnterPveBattle;
            _fsm[GamePart.PveBattle].onUpdateAction -= OnUpdatePveBattle;
            _fsm[GamePart.PveBattle].onExitAction -= OnExitPveBattle;

            _fsm[GamePart.PvpBattle].onEnterAction -= OnEnterPvpBattle;
            _fsm[GamePart.PvpBattle].onUpdateAction -= OnUpdatePvpBattle;
            _fsm[GamePart.PvpBattle].onExitAction -= OnExitPvpBattle;

            _fsm.End();
        }
        #endregion

        #region IDisposable Support
        /// <summary>
        /// Disposes the last sub-controller before the base marks this instance disposed. After a
        /// part exit that controller is already disposed, and for controllers that use
        /// BaseController's Dispose, its flag makes the second call a no-op.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_curController != null)
                {
                    _curController.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
