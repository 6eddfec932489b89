/*
 * Runs a grid puzzle round whose board size grows with the level. A first random layout of fire
 * cells gives the target counts of cells touching one to four fires. A second layout is then drawn
 * until its counts differ from the targets. Start calls ActionGame, which resets the module in
 * SetModule, sizes the grid, builds and links the cells, and draws both layouts. Each frame,
 * Update compares the shown counts with the targets and ends the round on a match or after 180
 * seconds. Over starts a new game; Next adds a step-based score and moves up one level.
 */
using UnityEngine;
using UnityEngine.UI;
using Summoner;
using Summoner.UI;

using System;
using System.Collections.Generic;

namespace IxlaTia
{
    /// <summary>
    /// 界面数据
    /// </summary>
    public class GameModule : LogicModuleBase
    {
        /// <summary>
        /// 一号问题
        /// </summary>
        [UIElement("一号问题")]
        public byte oneQ;

        /// <summary>
        /// 二号问题
        /// </summary>
        [UIElement("二号问题")]
        public byte twoQ;

        /// <summary>
        /// 三号问题
        /// </summary>
        [UIElement("三号问题")]
        public byte threeQ;

        /// <summary>
        /// 四号问题
        /// </summary>
        [UIElement("四号问题")]
        public byte fourQ;

        /// <summary>
        /// 当前步数
        /// </summary>
        [UIElement("当前步数")]
        public uint setpNum;

        /// <summary>
        /// 当前积分
        /// </summary>
        [UIElement("当前积分")]
        public uint rankNum;

        /// <summary>
        /// 游戏时间
        /// </summary>
        public float timeCD;

        /// <summary>
        /// 游戏难易
        /// </summary>
        public int level;

        /// <summary>
        /// 火数量
        /// </summary>
        public int fireNum;

        /// <summary>
        /// 宽
        /// </summary>
        public int width;

        /// <summary>
        /// 高
        /// </summary>
        public int height;

        /// <summary>
        /// 棋盘线性顺序数据集
        /// </summary>
        public List<LogicModuleBase> chessList;

        /// <summary>
        /// 棋牌位置与数据模型的映射
        /// </summary>
        public Dictionary<Vector2Int, ItemChessModule> pos2Module;

        /// <summary>
        /// The empty string goes to the LogicModuleBase constructor. chessList and pos2Module stay
        /// null until SetModule creates them.
        /// </summary>
        public GameModule() : base("") { }
    }

    /// <summary>
    /// 界面逻辑控制器类
    /// </summary>
    [UILogicModule(typeof(GameModule))]
    public class GameUIController : UIPanelControllerBase
    {
        /// <summary>
        /// 一号答案
        /// </summary>
        [UIElement("一号答案")]
        public Text Tex_OneA;

        /// <summary>
        /// 二号答案
        /// </summary>
        [UIElement("二号答案")]
        public Text Tex_TwoA;

        /// <summary>
        /// 三号答案
        /// </summary>
        [UIElement("三号答案")]
        public Text Tex_ThreeA;


        /// <summary>
        /// 四号答案
        /// </summary>
        [UIElement("四号答案")]
        public Text Tex_FourA;

        /// <summary>
        /// 步数对话框
        /// </summary>
        [UIElement("步数按钮")]
        public Button Btn_Steping=null;

        /// <summary>
        /// 排行
        /// </summary>
        [UIElement("排行按钮")]
        public Button Btn_Ranking = null;

        /// <summary>
        /// 设置
        /// </summary>
        [UIElement("设置按钮")]
        public Button Btn_Setting = null;

        /// <summary>
        /// Update shows this button when nowTime passes timeCD; ActionGame hides it at the start of
        /// each round.
        /// </summary>
        [UIElement("结束")]
        public Button Btn_Overing;

        /// <summary>
        /// Update shows this button when all four counts match the targets; ActionGame hides it at
        /// the start of each round.
        /// </summary>
        [UIElement("继续")]
        public Button Btn_Gooning;

        /// <summary>
        /// Over and Next show this image before rebuilding the board, and ActionGame hides it once
        /// the new board is ready.
        /// </summary>
        [UIElement("等待")]
        public Image Img_Watting;

        /// <summary>
        /// Its fillAmount falls from 1 toward 0 as nowTime approaches timeCD.
        /// </summary>
        [UIElement("倒计时")]
        public Image TimeCountDown;

        /// <summary>
        /// ActionGame sizes this container's GridLayoutGroup from its sizeDelta and the board
        /// dimensions.
        /// </summary>
        [UIElement("棋盘")]
        public RectTransform chessBoardRect = null;

        /// <summary>
        /// The first SetModule creates this controller; later rounds only rebind it to the module's
        /// chessList.
        /// </summary>
        private Summoner.UI.UIListController _chessBoardCtrl;
 
        /// <summary>
        /// Seconds elapsed in the current round. ActionGame resets it and Update advances it.
        /// </summary>
        private float nowTime = 0.0f;

        //游戏是否结束
        public bool isOver = true;
        
        public GameUIController(BindingHolder holder) : base(holder) { }

        /// <summary>
        /// 第一帧
        /// </summary>
        public override void Start()
        {
            base.Start();

            // Starts the first round with a fresh module, so the level becomes 1 and the board is
            // 3 by 3.
            ActionGame(null);
        }

        /// <summary>
        /// 开始游戏
        /// </summary>
        public void ActionGame(GameModule module)
        {
            // Both end-of-round buttons are hidden so the new round starts with neither showing.
            if (Btn_Overing.gameObject.activeSelf)
            {
                Btn_Overing.gameObject.SetActive(false);
            }

            if (Btn_Gooning.gameObject.activeSelf)
            {
                Btn_Gooning.gameObject.SetActive(false);
            }

            // These are placeholder counts; ShowAnswer overwrites them near the end of this
            // method.
            Tex_OneA.text = "0";
            Tex_TwoA.text = "0";
            Tex_ThreeA.text = "0";
            Tex_FourA.text = "0";

            nowTime = 0.0f;

            GameModule mModule;

            // A null module means a new game: level starts at 0 (SetModule raises it to 1) and the
            // score starts at 0. A module passed in keeps its level and rankNum.
            if (module == null)
            {
                mModule = new GameModule
                {
                    level = 0,
                    rankNum = 0,
                };
            }
            else
            {
                mModule = module;
            }

            // SetModule must run before the layout math below, because it sets width, height and
            // fireNum.
            SetModule(mModule);

            chessBoardRect.GetComponent<GridLayoutGroup>().constraintCount = mModule.width;

            // Each cell is the container size divided into (size + 1) parts, truncated to int,
            // with half a cell of padding on each side. For a 600-wide container and width 3:
            // sizeX = 600 / 4 = 150, and the padding is 75 per side.
            var sizeX = (int)chessBoardRect.sizeDelta.x / (mModule.width  + 1);
            var sizeY = (int)chessBoardRect.sizeDelta.y / (mModule.height + 1);

            chessBoardRect.GetComponent<GridLayoutGroup>().cellSize = new Vector2Int(sizeX, sizeY);
            chessBoardRect.GetComponent<GridLayoutGroup>().padding = new RectOffset(sizeX / 2, sizeX / 2 , sizeY /2, sizeY /2);

            // Spacing is (half a cell / width) - 1 using integer division. With sizeX 150 and
            // width 3, that is 75 / 3 - 1 = 24.
            chessBoardRect.GetComponent<GridLayoutGroup>().spacing = new Vector2Int(sizeX / 2 / mModule.width - 1, sizeY / 2 / mModule.height - 1);

            //创建棋盘
            CreateChessBoard();
            //创建棋盘的关系
            SetChessRelation();
            //创建火随机位置
            CreateFireToPos();
            //根据火的位置来随机创建食物的数量
            CreatePieceNum(out mModule.oneQ, out mModule.twoQ, out mModule.threeQ, out mModule.fourQ);
            // At this point CreatePieceNum has written the first layout's counts straight into
            // oneQ to fourQ as the targets. The board is then cleared and refilled with a new fire
            // layout, repeating while its counts equal the targets, so a round never starts
            // already solved.
            do
            {
                //清除战局
                ClearChessBoard();
                //随机重新创建火的位置
                CreateFireToPos();
            }  while (AnswerEqualsQuestion());

            // Puts the counts of the layout now on the board into the four answer texts.
            ShowAnswer();

            if (Img_Watting.gameObject.activeSelf)
            {
                Img_Watting.gameObject.SetActive(false);
            }

            // Only from here on does Update start checking and timing the round.
            isOver = false;
        }

        /// <summary>
        /// 设置模型
        /// </summary>
        public override void SetModule(LogicModuleBase module)
        {
            // Each call begins a round: it zeroes the targets and step count, raises level by one
            // and resets the limit to 180 seconds. rankNum is left unchanged.
            var bMode = (GameModule)module;
            bMode.oneQ = 0;
            bMode.twoQ = 0; 
            bMode.threeQ = 0;
            bMode.fourQ = 0;
            bMode.setpNum = 0;

            bMode.level += 1;
            bMode.timeCD = 180f;

            // Both collections are created on first use and emptied on later rounds. They must be
            // empty before CreateChessBoard adds keys again.
            if (bMode.chessList == null)
            {
                bMode.chessList = new List<LogicModuleBase>();
            }
            else
            {
                bMode.chessList.Clear();
            }

            if (bMode.pos2Module == null)
            {
                bMode.pos2Module = new Dictionary<Vector2Int, ItemChessModule>();
            }
            else
            {
                bMode.pos2Module.Clear();
            }

            // Levels 1 to 3 give a 3 by 3 board, 4 to 6 a 4 by 4, 7 to 10 a 5 by 5, and 11 or more
            // a 6 by 6.
            if (bMode.level <= 3)
            {
                bMode.width = 3;
                bMode.height = 3;
            }
            else if (bMode.level > 3 && bMode.level <= 6)
            {
                bMode.width = 4;
                bMode.height = 4;
            }
            else if (bMode.level > 6 && bMode.level <= 10)
            {
                bMode.width = 5;
                bMode.height = 5;
            }
            else
            {
                bMode.width = 6;
                bMode.height = 6;
            }

            // This must follow the size choice, because the fire count is derived from width *
            // height.
            CreateFireNum(bMode);

            // AddList runs once, with the board rect and chessList; after that the same list
            // controller is pointed at the list again.
            if (_chessBoardCtrl == null)
            {
                _chessBoardCtrl = AddList("Chess", chessBoardRect, bMode.chessList);
            }
            else
            {
                _chessBoardCtrl.SetModule(bMode.chessList);
            }

            base.SetModule(module);
        }

        /// <summary>
        /// 棋盘循环
        /// </summary>
        private void SearchModule(LogicModuleBase module, Action<int, int> method)
        {
            // Visits rows in increasing y and, within each row, columns in increasing x, calling
            // method(x, y). Lambdas elsewhere name their parameters (i, j) but receive (x, y).
            // Because CreateChessBoard appends cells in this order, chessList index = y * width +
            // x.
            var bMode = (GameModule)module;
            for (int i = 0; i < bMode.height; i++)
            {
                for (int j = 0; j < bMode.width; j++)
                {
                    method(j, i);
                }
            }
        }
       
        /// <summary>
        /// 创建火的总数量
        /// </summary>
        private void CreateFireNum(GameModule module)
        {
            // The board sizes SetModule picks have an area of at least 9, so the minimum is 3. The
            // 2 branch applies only to areas of 3 or less.
            int minNum = (module.width * module.height) > 3 ? 3 : 2;
            // The maximum is area / 2 - 1 when that exceeds 3, otherwise 3. So 9 cells give 3, 16
            // give 7, 25 give 11 and 36 give 17.
            int maxNum = ((module.width * module.height) / 2 - 1) > 3 ? (module.width * module.height) / 2 - 1 : 3;

            // The integer Random.Range excludes its upper bound, so a 4 by 4 board gets 3 to 6
            // fires. On 3 by 3 both bounds are 3 and the result is 3.
            module.fireNum = UnityEngine.Random.Range(minNum, maxNum);
        }


        /// <summary>
        /// 创建棋盘
        /// </summary>
        private void CreateChessBoard()
        {
            var bMode = (GameModule)_module;
            // Each cell starts empty and white with no neighbours, and gets the controller's
            // callbacks for consuming clicks, refreshing shown counts, asking whether the round is
            // over and counting a step. It is also indexed by (x, y) in pos2Module. Dictionary.Add
            // throws on a key that already exists, so the dictionary must start empty.
            SearchModule(bMode, (i, j) =>
            {
                //设置数据
                bMode.chessList.Add(new ItemChessModule
                {
                    entity = Entity.None,
                    block = Block.White,
                    top = null,
                    down = null,
                    left = null,
                    right = null,
                    blockAsset = "",
                    pieceAsset = "",
                    isClick = false,
                    CheckClick = CheckClearClick,
                    ShowAnswerNum = ShowAnswer,
                    GetOverState = OverState,
                    AddStep = AddStepNum,
                });

                //通过坐标查找指定item
                bMode.pos2Module.Add(new Vector2Int(i, j), (ItemChessModule)bMode.chessList[bMode.chessList.Count - 1]);
            });
        }

        /// <summary>
        /// 设置棋盘之间的关系
        /// </summary>
        private void SetChessRelation()
        {
            var bMode = (GameModule)_module;
            SearchModule(bMode, (i, j) =>{

                // top is the cell at y - 1 and down the cell at y + 1, matching SearchModule's row
                // order. Keys off the board are absent from pos2Module, so edge cells keep null
                // links. This must run after CreateChessBoard has filled the dictionary.
                Vector2Int nowKeys = new Vector2Int(i, j);
                Vector2Int topKeys = new Vector2Int(i, j - 1);
                Vector2Int downKeys = new Vector2Int(i, j + 1);
                Vector2Int leftKeys = new Vector2Int(i - 1, j);
                Vector2Int rightKeys = new Vector2Int(i + 1, j);

                //上
                if (bMode.pos2Module.ContainsKey(topKeys))
                {
                    bMode.pos2Module[nowKeys].top = bMode.pos2Module[topKeys];
                }
                //下
                if (bMode.pos2Module.ContainsKey(downKeys))
                {
                    bMode.pos2Module[nowKeys].down = bMode.pos2Module[downKeys];
                }
                //左
                if (bMode.pos2Module.ContainsKey(leftKeys))
                {
                    bMode.pos2Module[nowKeys].left = bMode.pos2Module[leftKeys];
                }
                //右
                if (bMode.pos2Module.ContainsKey(rightKeys))
                {
                    bMode.pos2Module[nowKeys].right = bMode.pos2Module[rightKeys];
                }
            });
        }

        /// <summary>
        /// 显示棋盘
        /// </summary>
        public void ShowChessPiece()
        {
            var bMode = (GameModule)_module;
            // Rebuilds every cell from the fire layout. Fire cells turn black. Other cells count
            // their fire neighbours: 0 makes an empty white cell, and 1 to 4 picks the matching
            // food entity on a yellow block. For example, a cell with fire above it and to its
            // left becomes TwoFood.
            for (int i = 0; i < bMode.chessList.Count; i++)
            {
                var cMode = (ItemChessModule)bMode.chessList[i];

                if (cMode.entity != Entity.RedFire)
                {
                    //确认外围的有几个火的位置
                    int computeNum = ComputeOutSideFireNum(cMode);
                    //等于0说明四周没有火的实体，表示没有任何东西， 大于0说明有火的实体，根据相应的数值表识出对应的食物类型可获得实体
                    if (computeNum > 0)
                    {
                        switch (computeNum)
                        {
                            case 1:
                                cMode.entity = Entity.OneFood;
                                break;
                            case 2:
                                cMode.entity = Entity.TwoFood;
                                break;
                            case 3:
                                cMode.entity = Entity.ThreeFood;
                                break;
                            case 4:
                                cMode.entity = Entity.FourFood;
                                break;
                            default:
                                break;
                        }

                        cMode.block = Block.Yellow;
                    }
                    else
                    {
                        cMode.entity = Entity.None;
                        cMode.block = Block.White;
                    }
                }
                else
                {
                    cMode.block = Block.Black;
                }
            }
        }

        /// <summary>
        /// 计算周围的红色火焰实体数量
        /// </summary>
        private int ComputeOutSideFireNum(ItemChessModule icm)
        {
            // Only the four direct neighbours are checked, so the result is 0 to 4. Null links at
            // the edges count as no fire.
            int fireNum = 0;

            if (icm.top != null && icm.top.entity == Entity.RedFire)
            {
                fireNum += 1;
            }
            if (icm.down != null && icm.down.entity == Entity.RedFire)
            {
                fireNum += 1;
            }
            if (icm.left != null && icm.left.entity == Entity.RedFire)
            {
                fireNum += 1;
            }
            if (icm.right != null && icm.right.entity == Entity.RedFire)
            {
                fireNum += 1;
            }

            return fireNum;
        }

        /// <summary>
        /// 创建食物的数量
        /// </summary>
        private void CreatePieceNum(out byte one, out byte two , out byte three, out byte four)
        {
            // The cells are first refreshed from the current fire layout, so the tallies reflect
            // the fires now on the board. Every call has that side effect on the cells.
            ShowChessPiece();

            // A byte is enough for each count, since the largest board has 36 cells.
            byte oneNum = 0;
            byte twoNum = 0;
            byte threeNum = 0;
            byte fourNum = 0;

            // Cells with no food, fire cells included, add to none of the counts.
            SearchModule(_module, (i, j) => {

                var module = ((GameModule)_module).pos2Module[new Vector2Int(i, j)];

                if (module.entity == Entity.OneFood)
                {
                    oneNum++;
                }
                if(module.entity == Entity.TwoFood)
                {
                    twoNum++;
                }
                if (module.entity == Entity.ThreeFood)
                {
                    threeNum++;
                }
                if(module.entity == Entity.FourFood)
                {
                    fourNum++;
                }
            });

            one = oneNum;
            two = twoNum;
            three = threeNum;
            four = fourNum;
        }

        /// <summary>
        /// 清除棋盘
        /// </summary>
        private void ClearChessBoard()
        {
            SearchModule(_module, (i, j) =>
            {
                // Removes fire as well as food, returning every cell to an empty white state
                // before a new fire layout is drawn.
                var module = ((GameModule)_module).pos2Module[new Vector2Int(i, j)];
                module.block = Block.White;
                module.entity = Entity.None;
            });
        }

        /// <summary>
        /// 设置火的实体
        /// </summary>
        private void CreateFireToPos()
        {
            var bMode = (GameModule)_module;

            // Drawing a cell that is already on fire does not count: i-- repeats that draw, so
            // exactly fireNum distinct cells catch fire. The loop ends only because fireNum stays
            // below the cell count, which CreateFireNum's range ensures.
            for (int i = 0; i < bMode.fireNum; i++)
            {
                // The upper bounds are excluded, giving x in 0..width-1 and y in 0..height-1,
                // exactly the keys in pos2Module.
                int x = UnityEngine.Random.Range(0, bMode.width);
                int y = UnityEngine.Random.Range(0, bMode.height);

                Vector2Int keys = new Vector2Int(x, y);

                ItemChessModule module = bMode.pos2Module[keys];

                if(module.entity == Entity.RedFire)
                {
                    i--;
                }
                else
                {
                    module.entity = Entity.RedFire;
                }
            }
        }

        /// <summary>
        /// 验证数值是否正确
        /// </summary>
        private bool AnswerEqualsQuestion()
        {
            GameModule module = (GameModule)_module;

            byte one = 0;
            byte two = 0;
            byte three = 0;
            byte four = 0;

            // Recomputes the counts of the layout now on the board, refreshing the cells as a side
            // effect, and reports whether all four equal the stored targets.
            CreatePieceNum(out one, out two, out three, out four);

            return module.oneQ == one && module.twoQ == two && module.threeQ == three && module.fourQ == four;
        }

        /// <summary>
        /// 展示答案
        /// </summary>
        public void ShowAnswer()
        {
            // The answer texts are set from the board's current counts; each cell also gets this
            // method as ShowAnswerNum. Update compares these texts with the targets as strings.
            ShowChessPiece();

            byte one = 0;
            byte two = 0;
            byte three = 0;
            byte four = 0;

            CreatePieceNum(out one, out two, out three, out four);

            Tex_OneA.text = one.ToString();
            Tex_TwoA.text = two.ToString();
            Tex_ThreeA.text = three.ToString();
            Tex_FourA.text = four.ToString();
        }

        /// <summary>
        /// 帧
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Nothing is checked or timed while isOver is true, which includes the time before
            // ActionGame finishes.
            if (!isOver)
            {
                var module = (GameModule)_module;

                // Each count text turns green when it equals its target and black otherwise. The
                // color checks stop the same color from being reassigned every frame.
                if (Tex_OneA.text.Equals(module.oneQ.ToString()) && Tex_OneA.color != Color.green)
                {
                    Tex_OneA.color = Color.green;
                }
                else if (!Tex_OneA.text.Equals(module.oneQ.ToString()) && Tex_OneA.color != Color.black)
                {
                    Tex_OneA.color = Color.black;
                }

                if (Tex_TwoA.text.Equals(module.twoQ.ToString()) && Tex_TwoA.color != Color.green)
                {
                    Tex_TwoA.color = Color.green;
                }
                else if (!Tex_TwoA.text.Equals(module.twoQ.ToString()) && Tex_TwoA.color != Color.black)
                {
                    Tex_TwoA.color = Color.black;
                }

                if (Tex_ThreeA.text.Equals(module.threeQ.ToString()) && Tex_ThreeA.color != Color.green)
                {
                    Tex_ThreeA.color = Color.green;
                }
                else if (!Tex_ThreeA.text.Equals(module.threeQ.ToString()) && Tex_ThreeA.color != Color.black)
                {
                    Tex_ThreeA.color = Color.black;
                }

                if (Tex_FourA.text.Equals(module.fourQ.ToString()) && Tex_FourA.color != Color.green)
                {
                    Tex_FourA.color = Color.green;
                }
                else if (!Tex_FourA.text.Equals(module.fourQ.ToString()) && Tex_FourA.color != Color.black)
                {
                    Tex_FourA.color = Color.black;
                }


                

                //判断游戏是否结束，答案与问题是否匹配
                if (Tex_OneA.text.Equals(module.oneQ.ToString())
                    &&
                    Tex_TwoA.text.Equals(module.twoQ.ToString())
                    &&
                    Tex_ThreeA.text.Equals(module.threeQ.ToString())
                    &&
                    Tex_FourA.text.Equals(module.fourQ.ToString()))
                {
                    // The match is checked before the timer, so matching on the frame the time
                    // runs out still ends the round with Btn_Gooning shown.
                    isOver = true;

                    Btn_Gooning.gameObject.SetActive(true);
                }//判断游戏是否结束，时间是否到设定点
                else if (nowTime > module.timeCD)
                {
                    // Time ran out: the round ends with Btn_Overing shown.
                    isOver = true;

                    Btn_Overing.gameObject.SetActive(true);
                }
                else
                {
                    // nowTime grows by each frame's duration. With timeCD 180, after 45 seconds
                    // the fill is 1 - 45 / 180 = 0.75.
                    nowTime += Time.deltaTime;
                    TimeCountDown.fillAmount = 1- nowTime / module.timeCD;
                }
            }

        }

        /// <summary>
        /// 检查食物是否完成点击
        /// </summary>
        private bool CheckClearClick()
        {
            var gm = (GameModule)_module;

            bool mClick = false;

            // Scans every cell and clears each isClick flag it finds, returning true if at least
            // one was set. The scan does not stop at the first hit, so one call consumes every
            // pending click.
            SearchModule(_module, (i, j) =>
            {
                var module = gm.pos2Module[new Vector2Int(i, j)];

                if (module.isClick)
                {
                    mClick = true;
                    module.isClick = false;
                }
            });

            return mClick;
        }

        private bool OverState()
        {
            // Each cell gets this as GetOverState.
            return isOver;
        }

        private void AddStepNum()
        {
            var module = (GameModule)_module;

            // SetModule resets this to 0 at the start of each round, and Next turns it into
            // points.
            module.setpNum++;
        }

        private void Delete()
        {
            var module = (GameModule)_module;

            // Empties both collections and closes the list controller before a new board is built.
            // The controller object itself is kept, and SetModule rebinds it.
            module.chessList.Clear();
            module.pos2Module.Clear();

            _chessBoardCtrl.Close();
        }

        /// <summary>
        /// 结束
        /// </summary>
        [UIFunction("结束")]
        public void Over()
        {
            // The wait image is shown first. ActionGame(null) then starts a new game, so level and
            // rankNum start again.
            Img_Watting.gameObject.SetActive(true);

            Delete();

            ActionGame(null);
        }

        /// <summary>
        /// 继续
        /// </summary>
        [UIFunction("继续")]
        public void Next()
        {
            var module = (GameModule)_module;

            // Points fall by one for every five steps: 1 to 5 steps give 30, 6 to 10 give 29, and
            // so on down to 141 to 145 giving 2. For example, 12 steps add 28.
            if(module.setpNum >= 1 && module.setpNum <= 5)
            {
                module.rankNum += 30;
            }
            else if(module.setpNum >= 6 && module.setpNum <= 10)
            {
                module.rankNum += 29;
            }
            else if (module.setpNum >= 11 && module.setpNum <= 15)
            {
                module.rankNum += 28;
            }
            else if (module.setpNum >= 16 && module.setpNum <= 20)
            {
                module.rankNum += 27;
            }
            else if (module.setpNum >= 21 && module.setpNum <= 25)
            {
                module.rankNum += 26;
            }
            else if (module.setpNum >= 26 && module.setpNum <= 30)
            {
                module.rankNum += 25;
            }
            else if (module.setpNum >= 31 && module.setpNum <= 35)
            {
                module.rankNum += 24;
            }
            else if (module.setpNum >= 36 && module.setpNum <= 40)
            {
                module.rankNum += 23;
            }
            else if (module.setpNum >= 41 && module.setpNum <= 45)
            {
                module.rankNum += 22;
            }
            else if (module.setpNum >= 46 && module.setpNum <= 50)
            {
                module.rankNum += 21;
            }
            else if (module.setpNum >= 51 && module.setpNum <= 55)
            {
                module.rankNum += 20;
            }
            else if (module.setpNum >=  56 && module.setpNum <= 60)
            {
                module.rankNum += 19;
            }
            else if (module.setpNum >= 61 && module.setpNum <= 65)
            {
                module.rankNum += 18;
            }
            else if (module.setpNum >=  66 && module.setpNum <= 70)
            {
                module.rankNum += 17;
            }
            else if (module.setpNum >= 71 && module.setpNum <= 75)
            {
                module.rankNum += 16;
            }
            else if (module.setpNum >= 76 && module.setpNum <= 80)
            {
                module.rankNum += 15;
            }
            else if (module.setpNum >= 81 && module.setpNum <= 85)
            {
                module.rankNum += 14;
            }
            else if (module.setpNum >= 86 && module.setpNum <= 90)
            {
                module.rankNum += 13;
            }
            else if (module.setpNum >= 91 && module.setpNum <= 95)
            {
                module.rankNum += 12;
            }
            else if (module.setpNum >= 96 && module.setpNum <= 100)
            {
                module.rankNum += 11;
            }
            else if (module.setpNum >= 101 && module.setpNum <= 105)
            {
                module.rankNum += 10;
            }
            else if (module.setpNum >= 106 && module.setpNum <= 110)
            {
                module.rankNum += 9;
            }
            else if (module.setpNum >= 111 && module.setpNum <= 115)
            {
                module.rankNum += 8;
            }
            else if (module.setpNum >= 116 && module.setpNum <= 120)
            {
                module.rankNum += 7;
            }
            else if (module.setpNum >= 121 && module.setpNum <= 125)
            {
                module.rankNum += 6;
            }
            else if (module.setpNum >= 126 && module.setpNum <= 130)
            {
                module.rankNum += 5;
            }
            else if (module.setpNum >= 131 && module.setpNum <= 135)
            {
                module.rankNum += 4;
            }
            else if (module.setpNum >= 136 && module.setpNum <= 140)
            {
                module.rankNum += 3;
            }
            else if (module.setpNum >= 141 && module.setpNum <= 145)
            {
                module.rankNum += 2;
            }
            else
            {
                // Any other count, including 0 steps or more than 145, adds 1.
                module.rankNum += 1;
            }

            Img_Watting.gameObject.SetActive(true);

            Delete();

            // The same module is passed on, so rankNum is kept and SetModule raises the level by
            // one.
            ActionGame((GameModule)_module);
        }

        /// <summary>
        /// 显示对话框
        /// </summary>
        [UIFunction("步数对话框")]
        public void ShowHelpingDialogue()
        {
            // Opens the StepingDialogue asset with a new module built from an empty asset name.
            // The ranking and settings handlers below follow the same pattern.
            CreateDialogue("StepingDialogue",
                new Step2RankModule(""),
                null,
                TextAnchor.MiddleCenter);
        }

        /// <summary>
        /// 排行
        /// </summary>
        [UIFunction("排行对话框")]
        public void ShowRankingDialogue()
        {
            CreateDialogue("RankingDialogue",
                new RankingModule(""),
                null,
                TextAnchor.MiddleCenter);
        }

        /// <summary>
        /// 设置
        /// </summary>
        [UIFunction("设置对话框")]
        public void ShowSettingDialogue()
        {
            CreateDialogue("SettingDialogue",
                new SettingModule(""),
                null,
                TextAnchor.MiddleCenter);
        }
    }
}
