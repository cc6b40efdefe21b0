/*
 * Shows a DataBase object hierarchy in a WinForms tree, with a separate Views branch, and serves
 * it to a plug-in host through IPlugBI. Exec("postinitall") subscribes to the build events and
 * calls PopulateData. OnBuildDatabaseStart empties the tree. OnBuildDatabaseFinish links derived
 * sites, builds every node, restores expansion and subscribes to the add, remove, rename, move and
 * config events. Those handlers are marshalled onto the UI thread before they touch nodes. Each
 * node's Tag holds its PWObject, and nodes with image index 10 to 12 are shadow copies showing
 * derived-site links, which lookups skip. User actions become DataBase calls, and the events those
 * calls raise update the tree.
 */
using System.Reflection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Resources;

using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

using Valmebex.Mapping;
using Valmebex.DerivedSite;


namespace DalleRex.BrowseControl
{
    /// <summary>
    /// The Browse control generates a browsable tree based upon the structure in the associated database.
    /// </summary>
    public class BrowseControl : System.Windows.Forms.UserControl, IBrowseCtrl, IPlugBI
    {
        #region private fields - Generic

        /// <summary>
        /// Name of the search history file. The constructor joins it onto a folder named after the
        /// entry assembly, under the local application data folder, so each host program keeps its
        /// own list.
        /// </summary>
        private const string m_strSearchFileName = "browsesearch.txt";
        private const string m_TreeViewDataFormat = "System.Windows.Forms.TreeNode";
        /// <summary>
        /// Static, so one value is shared by every instance. The context menu offers the Map item
        /// only when this flag and PWObject.CanMap are both true.
        /// </summary>
        private static bool M_bMappingEnabled;
        /// <summary>
        /// Static and shared across instances. Init takes it from the host's application info, and
        /// InitialiseDataBase asks the plug-ins for one only if it is still null. Every tree and
        /// event method here assumes it is set.
        /// </summary>
        private static DataBase m_objDataBase;
        /// <summary>
        /// Exec("changesiteicon") stores a 16x16 bitmap here. The ToolBars getter uses it for the
        /// add-site button and, with a delete overlay, for the remove-site button.
        /// </summary>
        private System.Drawing.Image m_imgSite;						  // Set by the Phocus.Smd.Program or external plug-in
        /// <summary>
        /// Exec("changeloggingfunctiondetails") stores a 16x16 bitmap here. The ToolBars getter
        /// uses it for toolbar images 6 and 7.
        /// </summary>
        private System.Drawing.Image m_imgLoggingFunction;			  // Set by the Phocus.Smd.Program or external plug-in


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion


        #region private fields - DataBase

        private DataBase.NodeSortType m_eSortType;
        /// <summary>
        /// Its Tag becomes the database PWObject when AddTreeNode meets the Database object.
        /// FindNode, text search and RecurseNodes all start here, so none of them look inside the
        /// Views branch.
        /// </summary>
        private System.Windows.Forms.TreeNode m_trnRootNode;				// Root of location structure
        /// <summary>
        /// Set on every mouse press, and null over empty space. The context menu, Delete key,
        /// rename, double-click and the phone and serial clear items all act on this node rather
        /// than on SelectedNode.
        /// </summary>
        private System.Windows.Forms.TreeNode m_trnClickedNode = null;		// local variable to hold clicked node - allows treeview to perform deletion from database.
        /// <summary>
        /// Top-level Views node, a sibling of the database node. OnBuildDatabaseFinish tags it with
        /// a ViewRoot PWObject, and PopulateViews rebuilds its children from DataBase.Views.
        /// </summary>
        private TreeNode m_trnViews;

        #endregion


        #region private fields - Controls

        /// <summary>
        /// OnBuildDatabaseStart saves the control's cursor here and OnBuildDatabaseFinish puts it
        /// back, so the two must run as a pair.
        /// </summary>
        private Cursor cursor; //allow changing of system cursor when moving nodes
        private System.Windows.Forms.ImageList imgBrowseList;
        private System.Windows.Forms.ImageList imgBrowseBar;

        private IHostBI m_objHost;
        private PWMenuItem mniSeparator;
        private System.Windows.Forms.MenuItem mniDelete;
        private System.Windows.Forms.MenuItem mniRename;
        private System.Windows.Forms.MenuItem mniEditViews;
        private System.Windows.Forms.MenuItem mniEditView;
        private System.Windows.Forms.ToolStripButton tlbrBtnAddGroup;
        private System.Windows.Forms.ToolStripButton tlbrBtnRemoveGroup;
        private System.Windows.Forms.ToolStripButton tlbrBtnAddSubGroup;
        private System.Windows.Forms.ToolStripButton tlbrBtnRemoveSubGroup;
        private System.Windows.Forms.ToolStripButton tlbrBtnAddSite;
        private System.Windows.Forms.ToolStripButton tlbrBtnRemoveSite;
        private System.Windows.Forms.ToolStripButton tlbrBtnRemoveLoggingFunction;
        private System.Windows.Forms.ToolStripButton m_objbtnSearch;
        private System.Windows.Forms.ToolStripButton m_objbtnFindPrevious;
        private System.Windows.Forms.ToolStripButton m_objbtnFindNext;
        private System.Windows.Forms.ToolStripButton m_objbtnRefreshDatabase;
        private PWToolBar m_objToolBar;
        private System.Windows.Forms.ContextMenu m_objContextMenu;
        private System.Windows.Forms.TreeNode m_objSelectedNodeOnSearch;
        private PWMenuItem m_mniDelete;
        private PWMenuItem m_mniRename;
        private PWMenuItem m_mniBulkDelete;
        private PWMenuItem m_mniBulkMove;
        private PWMenuItem m_mniChangeType;
        private PWMenuItem m_mniViews;
        /// <summary>
        /// Holds the tree's LabelEdit setting from before mniRename_Click switched editing on;
        /// EditLabel puts it back after the edit.
        /// </summary>
        public bool bOldLabelEdit;
        private System.Windows.Forms.TabPage m_tpLocal;
        /// <summary>
        /// The tree shown on the first tab page. It sits directly on this control instead when
        /// LoadDatabases finds no other database tabs.
        /// </summary>
        internal System.Windows.Forms.TreeView m_objBrowseControl;
        private System.Windows.Forms.TabControl m_tabControl;
        /// <summary>
        /// Set once the parent form starts closing. After that, OnAddPWObject and
        /// OnAddLoggingFunction stop posting work to the UI thread.
        /// </summary>
        private bool m_FormClosing;
        private System.Windows.Forms.TreeNode m_trnSourceNode = new System.Windows.Forms.TreeNode();
        private System.Windows.Forms.ToolTip m_objToolTips = new System.Windows.Forms.ToolTip();
        /// <summary>
        /// Created by the field initializer, so LoadSearch in the constructor can fill its history
        /// before any toolbar exists.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox m_objcomboSearch = new System.Windows.Forms.ToolStripComboBox("Search Combobox");
        /// <summary>
        /// True until the first OnBuildDatabaseFinish has built the tree. While it is true,
        /// AddLoggingFunction ignores new logging functions, because the build draws all shadow
        /// nodes itself.
        /// </summary>
        private bool m_bInitialising = true;

        #endregion


        #region constructor, dispose

        /// <summary>
        /// Constructor
        /// </summary>
        public BrowseControl()
        {
            // Make sure we receive our own local localization.
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentCulture;

            // The controls must exist before anything below touches m_objBrowseControl or the
            // image lists.
            InitializeComponent();
            // The search history path must be set before LoadSearch runs a few lines down.
            m_strSearchFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Assembly.GetEntryAssembly().GetName().Name);
            m_strSearchFilePath = Path.Combine(m_strSearchFilePath, m_strSearchFileName);
            // The sorter orders sibling nodes. InitialiseDataBase and EditLabel call Sort again
            // after larger changes.
            m_objBrowseControl.TreeViewNodeSorter = new CommonData.PWObjectNodeSorter();

            // Both top-level nodes are created here, but InitializeTree adds them to the tree only
            // when a database build starts.
            m_trnViews = new TreeNode(string.Format(Language.srViews));
            m_trnRootNode = new System.Windows.Forms.TreeNode(Language.srDataBase);

            // Reading Handle forces the window handle to be created. InvokeRequired, Invoke and
            // BeginInvoke in the database event handlers depend on it, even before the control is
            // shown.
            IntPtr h = this.Handle;

            LoadImageList();

            // Fills the search combo from the saved history file; a read failure only shows a
            // message box.
            LoadSearch();

            m_objBrowseControl.ShowNodeToolTips = true;

            // Watches for the control being placed on a form, so that the form's FormClosing can
            // be hooked.
            this.ParentChanged +=new EventHandler(BrowseControl_ParentChanged);

        }

        private void LoadImageList()
        {
            // In the order added, the images are 0 database, 1 group, 2 subgroup, 3 site, 4
            // logging function, 5 setup, 6 event, 7 the image seterrorobject assigns, 8 change of
            // state, 9 derived site, 10 to 12 shadow nodes, 13 view and 14 views root.
            // GetImageIndex, AddShadowTreeNode, IsShadowNode, PopulateViews and Exec use these
            // indexes as fixed numbers, so reordering or inserting images changes what they show.
            imgBrowseList.Images.Add(Images.Database);
            imgBrowseList.Images.Add(Images.Group);
            imgBrowseList.Images.Add(Images.SubGroup);
            imgBrowseList.Images.Add(Images.Site);
            imgBrowseList.Images.Add(Images.LoggingFunction);
            imgBrowseList.Images.Add(Images.Setup);
            imgBrowseList.Images.Add(Images.Event);
            imgBrowseList.Images.Add(Images.Database);			// This is set from the base image but this stops all the images shuffting across
            imgBrowseList.Images.Add(Images.ChangeOfState);
            imgBrowseList.Images.Add(Images.DerivedSite);
            imgBrowseList.Images.Add(Images.DerivedSite2);
            imgBrowseList.Images.Add(Images.DerivedSite3);
            imgBrowseList.Images.Add(Images.DerivedSite4);
            imgBrowseList.Images.Add(Images.SearchSite);
            imgBrowseList.Images.Add(Images.SearchGroup);
        }

        /// <summary>
        /// this fancy code make sure that on shutdown all the refreshing gui code stops.
        /// Which must happen when the form is closing.
        /// 
        /// </summary>
        void BrowseControl_ParentChanged(object sender, EventArgs e)
        {
            // ParentForm is null until the control sits on a form. Every parent change that finds
            // a form adds another FormClosing subscription, and each one only sets the same flag.
            Form f = this.ParentForm;
            if (f != null)
            {
                f.FormClosing += new FormClosingEventHandler(f_FormClosing);
            }
        }

        void f_FormClosing(object sender, FormClosingEventArgs e)
        {
            // From now on, add events from the database are no longer posted with BeginInvoke onto
            // a form that is closing.
            m_FormClosing = true;
        }


        /// <summary>
        /// Sets a tooltip to the PWObject attribute of the treeNode.  Seems only do-able on a mouseover event;
        /// thus need to call this function when expanding tree(?)
        /// </summary>
        /// <param name="trn">a tree node</param>
        private void SetToolTipText(TreeNode trn)
        {
            // I don't see how the trn can ever be null - but slightly odd error reports
            // seem to indicate this ocassionally happens. I wonder whether trn becomes null during app 
            // termination  - maybe events still being fired?
            if (trn != null)
            {
                // The root node's tooltip shows the database location rather than a PWObject
                // tooltip.
                if (trn == m_trnRootNode)
                {
                    // pw is null for root node: but hardly ever should need showing.
                    m_trnRootNode.ToolTipText = m_objDataBase.DataBaseLocation;
                }
                else
                {
                    // Nodes whose Tag is not a PWObject keep their tooltip unchanged. The text is
                    // read fresh from the PWObject on each call, so hover and config events show
                    // current details.
                    PWObject pw = trn.Tag as PWObject;
                    if (pw != null)
                    {
                        trn.ToolTipText = pw.ToolTipText;
                    }
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion


        #region database events

        void OnBuildDatabaseStart(object Sender, DataBaseBuildEventArgs e)
        {
            // Saves the cursor for OnBuildDatabaseFinish to restore, then shows the wait cursor
            // for the whole build.
            cursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            // Detaches the incremental handlers that OnBuildDatabaseFinish attaches. A rebuild
            // therefore does not stack a second subscription on each of them, and add, remove,
            // rename and move events cannot reach the tree while it is empty.
            m_objDataBase.OnMove -= new OnMoveDelegate(OnMove);
            m_objDataBase.OnAddPWObjectEventHandler -= new AddPWObjectEventHandler(OnAddPWObject);
            m_objDataBase.OnAddLoggingFunction -= new OnAddLoggingFunctionDelegate(
                OnAddLoggingFunction);
            m_objDataBase.OnRemovePWObjectEventHandler -= new RemovePWObjectEventHandler(OnRemovePWObject);

            m_objDataBase.OnRenamePWObjectEventHandler -= new RenamePWObjectEventHandler(OnRenamePWObject);
            m_objDataBase.OnPreUpdateLoggingFunction -= new OnPreUpdateLoggingFunctionDelegate(OnPreUpdateLoggingFunction);

            // The expansion handlers are detached so that the Expand and Collapse calls made
            // during the rebuild do not run them.
            m_objBrowseControl.AfterCollapse -= new TreeViewEventHandler(m_objBrowseControl_AfterCollapse);
            m_objBrowseControl.AfterExpand -= new TreeViewEventHandler(m_objBrowseControl_AfterExpand);

            // Adds the two top-level nodes on the first build and empties the database branch. The
            // Views branch is rebuilt later by PopulateViews.
            InitializeTree();
        }

        private void OnAddPWObject(object Sender, PWObjectEventArgs e)
        {
            // BeginInvoke is used even on the UI thread, so the node is added only after the
            // database call that raised the event has returned. Once the form is closing, nothing
            // is queued.
            if (!m_FormClosing)
            {
                this.BeginInvoke(new delAddPWObject(AddPWObject), new object[] { e.PWObject });
            }
        }

        delegate void delAddPWObject(PWObject pw);

        private void AddPWObject(PWObject pw)
        {
            // FindNode looks only under the database node, compares by reference and skips shadow
            // nodes. When the parent has no node yet, the parent is added instead, recursing
            // upward until an ancestor with a node is found. AddTreeNode then walks each added
            // object's Children, which also brings in pw's node when pw is already among its
            // parent's Children.
            TreeNode tn = FindNode(pw.Parent as PWObject);
            if (tn == null)
            {
                AddPWObject(pw.Parent as PWObject);
            }
            else
            {
                // Passing true moves the selection to the parent node before each new node is
                // added.
                TreeNode newNode = AddTreeNode(pw, tn, true);

                // For a new derived site, AddShadowNodes runs on its node and on every node below
                // it.
                if (pw.IsDerivedSite)
                {
                    AddShadowNodes(newNode);
                }
            }
        }

        void OnAddLoggingFunction(object sender, PWObject pw, LoggingFunction loggingFunction)
        {
            // Queued to the UI thread so the caller is not held up; the same closing check as in
            // OnAddPWObject applies.
            if (!m_FormClosing)
            {
                this.BeginInvoke(new AddLoggingFunctionDelegate(AddLoggingFunction), new object[] { sender, pw, loggingFunction });
            }
        }

        /// <summary>
        /// Capture the event of a new logging function being added so that the derived 
        /// sites can be updated.
        /// 
        /// but in this case fire the event asynchronously then browsecontrol doesn't freeze when
        /// an xx1 is added.
        /// </summary>
        private delegate void AddLoggingFunctionDelegate(object sender, PWObject pw, LoggingFunction loggingFunction);

        /// <summary>
        /// Ensure that the derived sites are updated when a *new* logger is added.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pw">The logger: in the form e.g. SITE1.XX</param>
        /// <param name="loggingFunction">the information about it</param>
        private void AddLoggingFunction(object sender, PWObject pw, LoggingFunction loggingFunction)
        {
            // pw is the logging function, so its Parent is the site that owns it.
            PWObject site = pw.Parent as PWObject;
            // Nothing happens during the initial build, for sites that are not derived, or for
            // cumulative logging functions. Otherwise the derived site's links are set up again
            // before the shadow nodes are redrawn, because AddShadowNodes reads those links.
            if (!m_bInitialising && site.IsDerivedSite && !loggingFunction.IsCumulative())
            {
                DerivedSiteSkeleton dss = new DerivedSiteSkeleton(m_objDataBase, site, false);
                dss.AddLinks(site);	// set up the associations with the parents.
                TreeNode tn = FindNode(site as PWObject);
                AddShadowNodes(tn);

                // This particular logging function might be based upon some other one
                // - so ensure that it has shadow nodes.
                foreach (LoggingFunctionSkeleton lfs in dss.GetSourceLoggingFunctionSkeletons())
                {
                    // The node of each source logging function is refreshed too: its shadow
                    // children are removed and rebuilt in the same way as the site's.
                    tn = FindNode(lfs.m_PWObject);
                    AddShadowNodes(tn);
                }
            }
        }

        private void RemoveShadowNodes(TreeNode treeNode)
        {
            // The child collection is copied first, because removing from treeNode.Nodes while
            // enumerating it would invalidate the enumerator. Only direct children are removed;
            // deeper shadow nodes hang under shadow parents and go with them.
            ArrayList nl = new ArrayList(treeNode.Nodes);
            foreach (TreeNode n in nl)
            {
                if (IsShadowNode(n))
                {
                    treeNode.Nodes.Remove(n);
                }
            }
        }

        private void AddShadowNodes(TreeNode parentNode)
        {
            // Clearing first keeps repeated calls from stacking duplicate shadow nodes.
            RemoveShadowNodes(parentNode);

            // Real children are visited before this node's own shadow nodes are added, so the
            // recursion never descends into the shadow nodes it has just created.
            foreach (TreeNode tn in parentNode.Nodes)
            {
                AddShadowNodes(tn);

            }

            {
                // Tag must be a PWObject here. The root, Views and view nodes all carry one once
                // OnBuildDatabaseFinish has run.
                PWObject pw = parentNode.Tag as PWObject;
                if (pw.m_BackwardDerivedSites.Count > 0)
                {
                    // now add shadow nodes.
                    AddShadowNodes(parentNode, eDirection.backward);
                }

                if (pw.m_ForwardDerivedSites.Count > 0)
                {
                    // now add shadow nodes.
                    AddShadowNodes(parentNode, eDirection.forward);
                }
            }
        }

        private void AddShadowNodes(TreeNode parentNode, eDirection direction)
        {
            // where this node is a backward/forward site
            // then add it's 
            PWObject pw = parentNode.Tag as PWObject;
            // Each linked site becomes a shadow child, and the call recurses from that shadow node
            // in the same direction. A chain A to B to C therefore appears as nested shadow nodes,
            // and the recursion stops only at a site with no links in that direction.
            if (direction == eDirection.backward)
            {
                foreach (PWObject item in pw.m_BackwardDerivedSites)
                {
                    // A linked site that is itself derived gets the icon for the direction (10
                    // backward, 11 forward); a plain site gets 12.
                    TreeNode tn = AddShadowTreeNode(parentNode, item, item.IsDerivedSite ? direction : eDirection.none);
                    AddShadowNodes(tn, direction);
                }
            }

            if (direction == eDirection.forward)
            {
                foreach (PWObject item in pw.m_ForwardDerivedSites)
                {
                    TreeNode tn = AddShadowTreeNode(parentNode, item, item.IsDerivedSite ? direction : eDirection.none);
                    AddShadowNodes(tn, direction);
                }
            }
        }

        /// <summary>
        /// none marks a shadow node for a site that is not derived. AddShadowTreeNode turns the
        /// three values into image 11 (forward), 10 (backward) or 12 (none).
        /// </summary>
        enum eDirection { forward, backward, none }

        private TreeNode AddShadowTreeNode(TreeNode parent, PWObject sitePWObject, eDirection direction)
        {
            // The shadow node shares its Tag with the real site's node. This is why every lookup
            // that compares Tags must skip shadow nodes through IsShadowNode.
            TreeNode shadowTreeNode = new System.Windows.Forms.TreeNode(
                                                        sitePWObject.Name);
            shadowTreeNode.Tag = sitePWObject;
            if (direction == eDirection.none)
            {
                shadowTreeNode.ImageIndex = 12;
            }
            else if (direction == eDirection.forward)
            {
                shadowTreeNode.ImageIndex = 11;
            }
            else
            {
                shadowTreeNode.ImageIndex = 10;
            }

            // The selected image is kept equal, so selecting a shadow node does not swap its icon.
            shadowTreeNode.SelectedImageIndex = shadowTreeNode.ImageIndex;
            parent.Nodes.Add(shadowTreeNode);
            return shadowTreeNode;
        }

        private bool IsShadowNode(TreeNode objTreeNode)
        {
            // Shadow nodes are recognised only by image index. GetImageIndex never returns 10 to
            // 12, views use 13 and 14, and seterrorobject uses 7, so in this class no real node
            // takes these values.
            return (objTreeNode.ImageIndex == 10 || objTreeNode.ImageIndex == 11 || objTreeNode.ImageIndex == 12);
        }

        /// <summary>
        /// Causes a derived site and all other connected nodes to be refreshed.
        /// </summary>
        /// <param name="site"></param>
        /// <param name="loggingFunction">can be null implying that every one should do it.</param>
        private void RefreshDerivedSite(PWObject site, PWObject loggingFunction)
        {
            // Loops over a snapshot of the forward links, so the loop is not affected if saving
            // changes the list. Example: site S feeds derived site D1, which feeds D2. A change to
            // a logging function of S that D1 uses saves D1, then recurses with null and saves D2
            // whatever flows D2 uses.
            foreach (PWObject pw in new ArrayList(site.m_ForwardDerivedSites))
            {
                Valmebex.DerivedSite.DerivedSite ds = new Valmebex.DerivedSite.
                             DerivedSite(m_objDataBase, pw, false);
                if (loggingFunction == null || ds.ContainsFlow(loggingFunction))
                {
                    // ensure that it is saved
                    ds.Save();

                    // and all related ones.
                    RefreshDerivedSite(pw, null);
                }
            }
        }

        /// <summary>
        /// When refreshing a derived site node its related nodes need to also be refreshed
        /// as well (as they will be pointing to different PWObject instances.
        /// </summary>
        /// <param name="pwobject">a pwobject that is about to be replaced with a new one</param>
        /// <returns></returns>
        private System.Collections.Generic.List<TreeNode> FindRelatedNodes(PWObject pwobject)
        {
            System.Collections.Generic.List<TreeNode> answer = new System.Collections.Generic.List<TreeNode>();
            // Searches both the database branch and the Views branch, so copies of an object
            // listed under views are found along with its shadow nodes.
            FindRelatedNodes(pwobject, m_trnRootNode, answer, pwobject.Name);
            FindRelatedNodes(pwobject, m_trnViews, answer, pwobject.Name);
            return answer;
        }

        /// <summary>
        /// When refreshing a derived site node its related nodes need to also be refreshed
        /// as well (as they will be pointing to different PWObject instances.
        /// </summary>
        /// <param name="pwobject">a pwobject that is about to be replaced with a new one</param>
        /// <returns></returns>
        private System.Collections.Generic.List<TreeNode> FindRelatedNodes(PWObject pwobject,
            string oldName)
        {
            System.Collections.Generic.List<TreeNode> answer = new System.Collections.Generic.List<TreeNode>();
            // Used for renames, where the object already carries its new name while its nodes
            // still show the old one.
            FindRelatedNodes(pwobject, m_trnRootNode, answer, oldName);
            FindRelatedNodes(pwobject, m_trnViews, answer, oldName);
            return answer;
        }

        private void FindRelatedNodes(PWObject pwobject, TreeNode treeNode,
            System.Collections.Generic.List<TreeNode> answer, string comparedName)
        {
            // A node counts as related when its text equals the given name and its PWObject has
            // the same type and the same Parent reference. Real and shadow nodes can both match.
            // Text is compared first, so Tag is read only for nodes whose text matches.
            if (treeNode.Text == comparedName &&
                        pwobject.DataObjectType == (treeNode.Tag as PWObject).DataObjectType &&
                        pwobject.Parent == (treeNode.Tag as PWObject).Parent)
            {
                answer.Add(treeNode);
            }

            foreach (TreeNode item in treeNode.Nodes)
            {
                FindRelatedNodes(pwobject, item, answer, comparedName);
            }
        }


        void OnRenamePWObject(object Sender, RenamePWObjectEventArgs e)
        {

            // Re-posts itself to the UI thread and returns, so the rest only ever runs on the UI
            // thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new OnRenamePWObjectDelegate(OnRenamePWObject),
                    new object[] { Sender, e });
                return;
            }
            // Events with an empty old name, and renames of the database itself, are ignored. The
            // FindNode lookup expects the object to have a node in the database branch.
            if (e.OldName != "" &&
                ((PWObject)FindNode(e.PWObject).Tag).DataObjectType != ObjectType.Database)
            {

                // The old name is needed to find the nodes, since e.PWObject already has the new
                // one.
                System.Collections.Generic.List<TreeNode> relatedNodes = FindRelatedNodes(e.PWObject,
                    e.OldName);
                foreach (TreeNode tn in relatedNodes)
                {
                    tn.Text = e.PWObject.Name;
                    SetToolTipText(tn);

                    // Shadow nodes are never selected. When several real nodes match, the last one
                    // visited ends up selected.
                    if (!IsShadowNode(tn))
                    {
                        m_objBrowseControl.SelectedNode = tn;
                    }
                }

                // Refreshes button states and menu wording for whichever node is now selected.
                GreyButtons(m_objBrowseControl.SelectedNode);

                // Each forward derived site of the renamed object is passed the rename through a
                // skeleton built for it.
                if (e.PWObject.m_ForwardDerivedSites.Count > 0)
                {
                    foreach (PWObject pwobject in e.PWObject.m_ForwardDerivedSites)
                    {
                        DerivedSiteSkeleton dss = new DerivedSiteSkeleton(m_objDataBase, pwobject, false);
                        dss.OnRename(Sender, e);
                    }
                }
            }
        }

        delegate void OnRenamePWObjectDelegate(object Sender, RenamePWObjectEventArgs e);

        private void OnRemovePWObject(object Sender, PWObjectEventArgs e)
        {
            // Invoke, unlike the BeginInvoke calls elsewhere, blocks the thread that raised the
            // event until the nodes are gone.
            if (this.InvokeRequired)
            {
                this.Invoke(new OnRemovePWObjectDelegate(
                             OnRemovePWObject), new object[] { Sender, e });
                return;
            }

            // For a site, its derived-site links are dropped and every derived site downstream is
            // saved again before the site's nodes disappear.
            if (e.PWObject.IsSite())
            {
                PWObject site = e.PWObject;
                DerivedSiteSkeleton.RemoveLinks(site);
                RefreshDerivedSite(site, null);
            }

            // Removes every node for the object: the real node, its shadow copies and any copies
            // under views.
            System.Collections.Generic.List<TreeNode> relatedNodes = FindRelatedNodes(e.PWObject);
            foreach (TreeNode tn in relatedNodes)
            {
                tn.Remove();
            }
        }

        delegate void OnRemovePWObjectDelegate(object Sender, PWObjectEventArgs e);

        /// <summary>
        /// Moves the tree node of a moved PWObject underneath the node of its new parent.
        /// </summary>
        void OnMove(object sender, CommonData.PWObject objPWObject, CommonData.PWObject objNewParent)
        {
            // Marshals synchronously, like OnRemovePWObject.
            if (this.InvokeRequired)
            {
                this.Invoke(new OnMoveDelegate(OnMove), new object[] { sender, objPWObject, objNewParent });
            }
            else
            {
                // treeNode Nodes collection UI synchronisation
                // remove from old parent
                TreeNode objTreeNodeToMove = FindNode(objPWObject);
                // FindNode searches only the database branch, so copies under views are not moved
                // here. Both lookups expect the node to exist.
                objTreeNodeToMove.Parent.Nodes.Remove(objTreeNodeToMove);

                // add to new parent
                TreeNode objParentTreeNode = FindNode(objNewParent);

                // ensure visible in the tree
                if (!objParentTreeNode.IsExpanded)
                {
                    objParentTreeNode.Expand();
                }

                // draw the new node in the right place
                objParentTreeNode.Nodes.Add(objTreeNodeToMove);

                // and repaint everything
                objParentTreeNode.TreeView.Invalidate();
                m_objBrowseControl.Invalidate();
            }
        }

        #endregion


        #region database population

        void OnBuildDatabaseFinish(object Sender, DataBaseBuildEventArgs e)
        {
            // The Views root is a PWObject made here. Drag and drop checks its IsViewRoot value to
            // keep views out of moves. 14 is the views root icon.
            PWObject pwView = PWObject.Create(ObjectType.ViewRoot, "Views", null);
            pwView.CustomValues.Add("IsViewRoot", true);
            m_trnViews.Tag = pwView;
            m_trnViews.ImageIndex = m_trnViews.SelectedImageIndex = 14;

            // Links must be built before the tree, because PopulateDataBaseTreeView draws the
            // shadow nodes from them.
            BuildDerivedSiteLinks(m_objDataBase.RootPWObject);
            PopulateDataBaseTreeView();
            Cursor.Current = Cursors.Default;

            // From here on, AddLoggingFunction reacts to new logging functions.
            m_bInitialising = false;

            // Walks every database object and applies its stored IsExpanded to its node, while the
            // expansion handlers are still detached.
            m_objDataBase.RecurseObjects(new RecurseObjectsHandler(ExpandItem), null, null);

            //Database OnMove events are handled, so must change tree nodes to match.
            m_objDataBase.OnMove += new OnMoveDelegate(OnMove);
            m_objDataBase.OnAddPWObjectEventHandler += new AddPWObjectEventHandler(OnAddPWObject);
            m_objDataBase.OnAddLoggingFunction += new OnAddLoggingFunctionDelegate(
                OnAddLoggingFunction);
            m_objDataBase.OnRemovePWObjectEventHandler += new RemovePWObjectEventHandler(OnRemovePWObject);

            m_objDataBase.OnRenamePWObjectEventHandler += new RenamePWObjectEventHandler(OnRenamePWObject);
            m_objDataBase.OnPreUpdateLoggingFunction += new OnPreUpdateLoggingFunctionDelegate(OnPreUpdateLoggingFunction);
            m_objDataBase.OnSetConfigEventHandler += new OnSetConfigEventHandler(m_objDataBase_OnSetConfigEventHandler);
            m_objDataBase.OnViewUpdateEventHandler += new ViewMatchUpdateHandler(OnViewUpdateEventHandler);
            // Reattached last, after expansion has been restored, so that from now on the user's
            // expand and collapse are saved into the PWObjects.
            m_objBrowseControl.AfterCollapse += new TreeViewEventHandler(m_objBrowseControl_AfterCollapse);
            m_objBrowseControl.AfterExpand += new TreeViewEventHandler(m_objBrowseControl_AfterExpand);


            // Restores the cursor saved in OnBuildDatabaseStart.
            Cursor = cursor;
        }

        private void PopulateDataBaseTreeView()
        {
            // BeginUpdate and EndUpdate hold off repainting while the whole tree is rebuilt. The
            // order matters: real nodes first, then shadow nodes for the database branch, then the
            // Views branch, which adds its own shadow nodes. The refresh button also uses this
            // method; it redraws from the current objects without rebuilding derived-site links.
            m_objBrowseControl.BeginUpdate();
            RecurseTree(m_objDataBase.RootPWObject);
            AddShadowNodes(m_trnRootNode);
            PopulateViews(m_trnViews);
            m_objBrowseControl.EndUpdate();
        }

        private void PopulateViews(TreeNode m_trnViews)
        {
            // The parameter hides the field of the same name, and every caller passes that field.
            // Clearing first makes each call a full rebuild of the Views branch.
            m_trnViews.Nodes.Clear();
            PWObject pwParent = (PWObject)m_trnViews.Tag;
            foreach (DalleRex.DataBaseLibrary.DynamicGroups.DynamicGroup objView in m_objDataBase.Views)
            {

                // Each view gets a fresh PWObject of type View carrying IsView and the
                // DynamicGroup itself. The expand handlers and drag and drop read these values.
                PWObject viewPW = PWObject.Create(ObjectType.View, objView.Name, pwParent, objView.IsExpanded);
                viewPW.CustomValues.Add("IsView", true);
                viewPW.CustomValues.Add("View", objView);
                // Passing true moves the selection to the Views node as each view is added.
                TreeNode viewnode = AddTreeNode(viewPW, m_trnViews, true);
                viewnode.ImageIndex = viewnode.SelectedImageIndex = 13;
                // Matching sites go through AddTreeNode, so each site's whole subtree is copied
                // under the view. These copies share Tags with the nodes in the database branch.
                objView.MatchingSites.ForEach(delegate(PWObject site)
                                                  {
                                                      viewPW.ReferencedChildren.Add(site);
                                                      AddTreeNode(site, viewnode, false);
                                                  });
                // Applies the view's stored expansion, which the expand and collapse handlers keep
                // up to date.
                if (objView.IsExpanded)
                {
                    viewnode.Expand();
                }
                else
                {
                    viewnode.Collapse();
                }
            }
            // Shadow nodes are drawn under the copies too, so a derived site shows its links
            // inside a view as well.
            AddShadowNodes(m_trnViews);
        }

        /// <summary>
        /// Rebuilds the database part of the tree from the root PWObject.
        /// </summary>
        private void RecurseTree(PWObject root)
        {
            // root is expected to be the Database object, so AddTreeNode tags m_trnRootNode itself
            // rather than adding a child.
            m_trnRootNode.Nodes.Clear();
            AddTreeNode(root, m_trnRootNode, false);
        }

        /// <summary>
        /// Adds a node for the PWObject (and all its children) underneath the parent node.
        /// The database object itself is represented by the parent node.
        /// </summary>
        private TreeNode AddTreeNode(PWObject pw, TreeNode parent, bool bSelectParentNode)
        {
            // Returns the node made for pw: the parent itself for the Database object, and null
            // for Setup objects, which get no node.
            TreeNode newNode = null;
            // The lock is taken again on each recursive call, which Monitor allows on the same
            // thread.
            lock (this)
            {
                if (pw.DataObjectType == ObjectType.Database)
                {
                    // The database object takes over the parent node, and its Name is set to the
                    // root node's text, so RootNode controls both.
                    parent.Tag = pw;
                    ((PWObject)parent.Tag).Name = m_trnRootNode.Text;
                    newNode = parent;
                    SetToolTipText(newNode);
                }
                else if (pw.DataObjectType != ObjectType.Setup)
                {
                    newNode = new TreeNode(pw.Name);
                    newNode.Tag = pw;
                    newNode.ImageIndex = GetImageIndex(pw);
                    newNode.SelectedImageIndex = newNode.ImageIndex;
                    // With bSelectParentNode true, the selection moves to the parent before each
                    // node is added, all the way down; the last parent selected stays selected.
                    if (bSelectParentNode)
                    {
                        m_objBrowseControl.SelectedNode = parent;
                    }
                    parent.Nodes.Add(newNode);
                    SetToolTipText(newNode);
                }

                // ToArray takes a snapshot of Children before recursing, and bSelectParentNode is
                // passed down unchanged.
                foreach (PWObject child in pw.Children.ToArray())
                {
                    AddTreeNode(child, newNode, bSelectParentNode);
                }
            }
            return newNode;
        }

        private int GetImageIndex(PWObject pw)
        {
            // Maps an object type to an imgBrowseList index. Any type not listed, such as View or
            // ViewRoot, gets 0, and callers overwrite it where needed. Examples: a derived Site
            // gives 9 and a plain Site 3. An EventConfiguration whose EventDataType is OnOff gives
            // 8, Threshold gives 6, and no EventDataType gives 6; any other EventDataType value
            // leaves 0.
            int iImageIndex = 0;
            switch (pw.DataObjectType)
            {
                case ObjectType.Database:
                    iImageIndex = 0;
                    break;
                case ObjectType.Group:
                    iImageIndex = 1;
                    break;
                case ObjectType.SubGroup:
                    iImageIndex = 2;
                    break;
                case ObjectType.Site:
                    iImageIndex = pw.IsDerivedSite ? 9 : 3;
                    break;
                case ObjectType.LoggingFunction:
                    iImageIndex = 4;
                    break;
                case ObjectType.Setup:
                    iImageIndex = 5;
                    break;
                case ObjectType.EventConfiguration:
                    if (pw.CustomValues.ContainsKey("EventDataType"))
                    {
                        switch ((EventDataBlockTypes)pw.CustomValues["EventDataType"])
                        {
                            case EventDataBlockTypes.ChangeOfState:
                            case EventDataBlockTypes.OnOff:
                            case EventDataBlockTypes.OpenClose:
                                iImageIndex = 8;
                                break;
                            case EventDataBlockTypes.Standard:
                            case EventDataBlockTypes.Threshold:
                                iImageIndex = 6;
                                break;
                        }
                    }
                    else
                    {
                        iImageIndex = 6;
                    }
                    break;
            }
            return iImageIndex;
        }

        private void GetAllNodes(TreeNode startNode, ArrayList nodes)
        {
            // Collects startNode and all its descendants in pre-order into nodes, shadow nodes
            // included.
            nodes.Add(startNode);
            foreach (TreeNode node in startNode.Nodes)
            {
                GetAllNodes(node, nodes);
            }
        }

        private void m_objDataBase_OnViewRemoved(object sender, ViewEventArgs e)
        {
            // Re-posts to the UI thread and returns. The other view handlers below follow the same
            // pattern.
            if (this.InvokeRequired)
            {
                OnViewChangedDelegate d = m_objDataBase_OnViewRemoved;
                this.BeginInvoke(d, new object[] { sender, e });
                return;
            }

            // A removed view is handled by rebuilding the whole Views branch.
            m_objBrowseControl.BeginUpdate();
            PopulateViews(m_trnViews);
            m_objBrowseControl.EndUpdate();

        }

        private void m_objDataBase_OnViewAdded(object sender, ViewEventArgs e)
        {
            if (this.InvokeRequired)
            {
                OnViewChangedDelegate d = m_objDataBase_OnViewAdded;
                this.BeginInvoke(d, new object[] { sender, e });
                return;
            }
            m_objBrowseControl.BeginUpdate();
            PopulateViews(m_trnViews);
            m_objBrowseControl.EndUpdate();
        }

        private void m_objDataBase_OnViewNameChanged(object sender, RenamedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                OnViewNameChangedDelegate d = m_objDataBase_OnViewNameChanged;
                this.BeginInvoke(d, new object[] { sender, e });
                return;
            }

            // Only the top-level view nodes are checked, and only the first whose name equals the
            // old name is renamed. If none matches, nothing changes.
            foreach (TreeNode node in m_trnViews.Nodes)
            {
                PWObject view = (PWObject)node.Tag;
                if (view.Name == e.OldName)
                {
                    view.Name = e.Name;
                    node.Text = view.Name;
                    break;
                }
            }
        }

        private void OnViewUpdateEventHandler(object sender, PWObjectEventArgs e)
        {
            if (this.InvokeRequired)
            {
                OnViewUpdateDelegate d = OnViewUpdateEventHandler;
                this.BeginInvoke(d, new object[] { sender, e });
                return;
            }
            // A change in which sites match a view is handled by a full rebuild of the Views
            // branch, which also restores each view's expansion.
            m_objBrowseControl.BeginUpdate();
            PopulateViews(m_trnViews);
            m_objBrowseControl.EndUpdate();

        }

        /// <summary>
        /// Signatures used to re-post the view handlers through BeginInvoke.
        /// </summary>
        delegate void OnViewChangedDelegate(object sender, ViewEventArgs e);
        delegate void OnViewNameChangedDelegate(object sender, RenamedEventArgs e);
        delegate void OnViewUpdateDelegate(object sender, PWObjectEventArgs e);


        /// <summary>
        /// Add derived site links for derived sites
        /// </summary>
        /// <param name="pwObject"></param>
        private void BuildDerivedSiteLinks(CommonData.PWObject pwObject)
        {
            // for each derived site *as a parent* add all related derived sites to the list.
            foreach (PWObject pw in pwObject.Children.ToArray())
            {
                // Goes depth-first over every object below pwObject. For each derived site, a
                // skeleton sets up its links, and the shadow nodes are later drawn from those
                // links.
                if (pw.IsDerivedSite)
                {
                    DerivedSiteSkeleton dss = new DerivedSiteSkeleton(m_objDataBase, pw, false);
                    dss.AddLinks(pw);	// set up the associations with the parents.
                }

                BuildDerivedSiteLinks(pw);
            }
        }

        #endregion


        #region browse button handlers, context menu handlers

        /************************************
         *  Toolbar and context menu building 
         ************************************/
        /// <summary>
        /// Toolbar button handler.  Manages the addition and removal of groups, subgroups and sites.
        /// </summary>
        /// <param name="sender">the toolbar.</param>
        /// <param name="e">type info.</param>
        private void BrowseButtonClick(object sender, ToolStripItemClickedEventArgs e)
        {
            // Buttons are identified by their position in m_objToolBar.Items, not by reference, so
            // the item order built in the ToolBars getter must match m_enuToolBarButton. Clicks on
            // the search, refresh and separator items fall through the switch.
            int iButton = m_objToolBar.Items.IndexOf(e.ClickedItem);
            TreeNode trnCurrent = m_objBrowseControl.SelectedNode;

            switch (iButton)
            {
                case (int)m_enuToolBarButton.m_enuAddGroup:		// Add group.
                    {
                        // Picks the first free name. With srGroup plus 1 and srGroup plus 2
                        // already under the selected node, the loop stops at j = 3. The node
                        // appears when the database raises its add event.
                        int j = 1;
                        // increment the name by one.
                        while (m_objDataBase.FindObject(Language.srGroup + j.ToString(),
                            ObjectType.Group, (PWObject)trnCurrent.Tag,
                            false) != null)
                        {
                            j++;
                        }
                        m_objDataBase.AddPWObject(Language.srGroup + j.ToString(), ObjectType.Group,
                            (PWObject)trnCurrent.Tag);
                    }
                    break;
                case (int)m_enuToolBarButton.m_enuAddSubGroup:		// Add sub group.
                    {
                        // The name probe passes null rather than the selected node as the parent,
                        // unlike the group case.
                        int j = 1;
                        // increment the name by one.
                        while (m_objDataBase.FindObject(Language.srSubGroup + j.ToString(),
                            ObjectType.SubGroup, null,
                            false) != null)
                        {
                            j++;
                        }
                        m_objDataBase.AddPWObject(Language.srSubGroup + j.ToString(),
                            ObjectType.SubGroup,
                            (PWObject)trnCurrent.Tag,
                            false);
                    }
                    break;
                case (int)m_enuToolBarButton.m_enuAddSite:		// Add site.
                    {
                        // Creating a site is handed to the NewSite dialog, with the host.
                        NewSite.Show(m_objHost);
                    }
                    break;
                case (int)m_enuToolBarButton.m_enuRemoveGroup:		// Remove group.
                    // Each remove case checks the selected node's type again before asking for
                    // confirmation; a wrong type only shows a message.
                    if (((PWObject)trnCurrent.Tag).DataObjectType == ObjectType.Group)
                    {
                        if (MessageBox.Show(Language.srDeletionof + " " + trnCurrent.Text + " " + Language.srAreYouSure, Language.srDelete + " " + trnCurrent.Text,
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                        {
                            m_objDataBase.RemovePWObject((PWObject)trnCurrent.Tag);
                        }
                    }
                    else
                    {
                        MessageBox.Show(Language.srUnableToRemove + " " + trnCurrent.Text + " " + Language.srNode);
                    }
                    break;
                case (int)m_enuToolBarButton.m_enuRemoveSubGroup:		// Remove sub group.
                    if (((PWObject)trnCurrent.Tag).DataObjectType == ObjectType.SubGroup)
                    {
                        if (MessageBox.Show(Language.srDeletionof + " " + trnCurrent.Text + " " + Language.srAreYouSure, Language.srDelete + " " + trnCurrent.Text,
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                        {
                            m_objDataBase.RemovePWObject((PWObject)trnCurrent.Tag);
                        }
                    }
                    else
                    {
                        MessageBox.Show(Language.srUnableToRemove + " " + trnCurrent.Text + " " + Language.srNode);
                    }
                    break;
                case (int)m_enuToolBarButton.m_enuRemoveSite:		// Remove site (network node).
                    if (((PWObject)trnCurrent.Tag).DataObjectType == ObjectType.Site)
                    {
                        // Only the site removal catches exceptions from the database and shows
                        // their message.
                        try
                        {
                            if (MessageBox.Show(Language.srConfirmDeletion + " " + trnCurrent.Text + " " +
                                Language.srFromDataBase, Language.srDelete + " " + trnCurrent.Text,
                           MessageBoxButtons.OKCancel) == DialogResult.OK)
                            {
                                m_objDataBase.RemovePWObject((PWObject)trnCurrent.Tag);
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, Language.srDalleRex);
                        }
                    }
                    else
                    {
                        MessageBox.Show(Language.srUnableToRemove + " " + trnCurrent.Text + " " +
                        Language.srNode);
                    }
                    break;
                case (int)m_enuToolBarButton.m_enuRemoveLoggingFunction:		// Remove logging function.
                    if (((PWObject)trnCurrent.Tag).DataObjectType == ObjectType.LoggingFunction)
                    {
                        if (MessageBox.Show(Language.srConfirmDeletion + " " + trnCurrent.Text + " " + Language.srFromDataBase,
                            Language.srDelete + " " + trnCurrent.Text,
                            MessageBoxButtons.OKCancel) == DialogResult.OK)
                        {
                            m_objDataBase.RemovePWObject((PWObject)trnCurrent.Tag);
                        }
                    }
                    else
                    {
                        MessageBox.Show(Language.srUnableToRemove + " " + trnCurrent.Text + " " + Language.srNode);
                    }
                    break;
            }
            // Button states are refreshed after any click, since the selection may have changed or
            // gone.
            GreyButtons(m_objBrowseControl.SelectedNode);
        }

        /// <summary>
        /// Positions of the browse buttons within the toolbar.
        /// </summary>
        private enum m_enuToolBarButton
        {
            /// <summary>
            /// Values are indexes into m_objToolBar.Items as ToolBars fills it: 0 search combo, 1
            /// search, 2 previous, 3 next, 4 separator, 5 refresh, 6 separator, 7 and 8 group
            /// buttons, 9 separator, 10 and 11 subgroup buttons, 12 separator, 13 and 14 site
            /// buttons, 15 separator, 16 remove logging function.
            /// </summary>
            m_enuAddGroup = 7,
            m_enuRemoveGroup = 8,
            m_enuAddSubGroup = 10,
            m_enuRemoveSubGroup = 11,
            m_enuAddSite = 13,
            m_enuRemoveSite = 14,
            m_enuRemoveLoggingFunction = 16,
        }

        // function to enable browse control plug-in's menus.
        private void GreyButtons(TreeNode a_objTreeNode)
        {
            // A null node, or a node whose Tag is not a PWObject, disables every button and menu
            // item handled here.
            PWObject pw = a_objTreeNode != null ? a_objTreeNode.Tag as PWObject : null;

            tlbrBtnAddGroup.Enabled = pw != null ? pw.DataObjectType == ObjectType.Database : false;
            tlbrBtnRemoveGroup.Enabled = pw != null ? pw.DataObjectType == ObjectType.Group : false;
            tlbrBtnAddSubGroup.Enabled = pw != null ? pw.DataObjectType == ObjectType.Group : false;
            tlbrBtnRemoveSubGroup.Enabled = pw != null ? pw.DataObjectType == ObjectType.SubGroup : false;
            // The ordered comparisons depend on the numeric order of the ObjectType values.
            // Add-site is enabled from Database up to, but not including, Site.
            tlbrBtnAddSite.Enabled = pw != null ? (pw.DataObjectType < ObjectType.Site && pw.DataObjectType >= ObjectType.Database) : false;
            tlbrBtnRemoveSite.Enabled = pw != null ? pw.DataObjectType == ObjectType.Site : false;
            tlbrBtnRemoveLoggingFunction.Enabled = pw != null ? pw.DataObjectType == ObjectType.LoggingFunction : false;

            // These menu items stay null until the host has read MenuItems, hence the checks.
            if (m_mniDelete != null)
            {
                m_mniDelete.Enabled = pw != null ? (pw.DataObjectType >= ObjectType.Group) : false;
            }
            if (m_mniRename != null)
            {
                m_mniRename.Enabled = pw != null ? (pw.DataObjectType >= ObjectType.Group && pw.DataObjectType <= ObjectType.Site) : false;
            }
            if (m_mniChangeType != null)
            {
                // Format Data Type follows the remove-logging-function button, so it is enabled
                // only for logging functions.
                m_mniChangeType.Enabled = tlbrBtnRemoveLoggingFunction.Enabled;
            }

            // Change the verbage of menu items as the tree node changes.
            if (pw != null)
            {
                // For types other than group, subgroup and site the description stays empty, so
                // the menu text is the plain verb followed by a space.
                string strDescription = "";
                switch (pw.DataObjectType)
                {
                    case ObjectType.Group:
                        strDescription += Language.srGroup;
                        break;
                    case ObjectType.SubGroup:
                        strDescription += Language.srSubGroup;
                        break;
                    case ObjectType.Site:
                        strDescription += Language.srSite;
                        break;
                    case ObjectType.EventConfiguration:
                        // the description for the event datablock 
                        // will show up in the browsecontrol itself, 
                        // e.g. OnOff
                        break;
                    default:
                        break;
                }
                if (m_mniDelete != null)
                {
                    m_mniDelete.Text = string.Format("{0} {1}", Language.srDelete, strDescription);
                }
                if (m_mniRename != null)
                {
                    m_mniRename.Text = string.Format("{0} {1}", Language.srRename, strDescription);
                }
            }
        }
        #endregion

        #region browse functions
        private void InitializeTree()
        {
            try
            {
                // The two top-level nodes are added only on the first build, with Views above the
                // database node. Later builds keep them and only empty the database branch.
                if (m_objBrowseControl.Nodes.Count == 0)
                {
                    // Setup database tree view.
                    m_objBrowseControl.Nodes.Add(m_trnViews);
                    m_objBrowseControl.Nodes.Add(m_trnRootNode);

                }
                m_trnRootNode.Nodes.Clear();
            }
            catch (Exception ex)
            {
                // Any failure is wrapped in BrowseControlException, which leaves
                // OnBuildDatabaseStart and reaches whatever raised the build event.
                throw new BrowseControlException(string.Format("{0}", Language.srUnableToCreateTreeStructure), ex);
            }
        }

        /// <summary>
        /// Recursion handler delegate type.
        /// </summary>
        /// <param name="objTreeNode">TreeNode</param>
        /// <param name="objData">PWObject, or string or any other type the handler needs to recieve in order to perform it's job</param>
        /// <returns>TreeNode or null</returns>
        public delegate TreeNode RecurseNodesHandler(TreeNode objTreeNode, object objData);

        /// <summary>
        /// Recurses all the nodes in the tree, delegating each node's handling to the handler function.
        /// Returns the node when the recursion should terminate.
        /// </summary>
        /// <param name="OnRecurseNodesHandler">The handler format to use for the recursion</param>
        /// <param name="objData">The data being searched for, or the data to create a new site from.</param>
        /// <returns>The node being requested.</returns>
        private TreeNode RecurseNodes(RecurseNodesHandler OnRecurseNodesHandler, object objData)
        {
            // Searches start at the database node, so the Views branch is never visited.
            return RecurseNodes(OnRecurseNodesHandler, objData, m_trnRootNode);
        }

        private TreeNode RecurseNodes(RecurseNodesHandler OnRecurseNodesHandler, object objData, TreeNode objTreeNode)
        {
            // Pre-order, depth-first: the handler sees a node before its children, and the first
            // non-null result ends the walk. Example: root R with child A (which has child A1) and
            // child B offers the nodes in the order R, A, A1, B.
            TreeNode trnNode = OnRecurseNodesHandler(objTreeNode, objData);

            if (trnNode == null)
            {
                foreach (TreeNode objTreeNodeChild in objTreeNode.Nodes)
                {
                    trnNode = RecurseNodes(OnRecurseNodesHandler, objData,
                        objTreeNodeChild);

                    if (trnNode != null)
                    {
                        break;
                    }
                }
            }
            return trnNode;
        }

        // Returns true if strSearch is in strDest, case insensitive
        private bool Match(string strSearch, string strDest)
        {
            // Both strings are upper-cased, so "site" matches "MySite1". An empty search string
            // matches every node.
            return strDest.ToUpper().IndexOf(strSearch.ToUpper()) >= 0;
        }

        /// <summary>
        /// Nodes already reached by the current search, in the order found. Find Next skips them,
        /// and Find Previous steps back through them. Text changes and a fresh Search clear the
        /// list.
        /// </summary>
        private ArrayList m_objSearchList = new ArrayList();
        /// <summary>
        /// Text of the last Search click, compared on the next click to decide whether to start
        /// over.
        /// </summary>
        private string m_strLastSearch = "";

        private TreeNode MatchNodeTextInclusive(TreeNode objTreeNode, object objData)
        {
            TreeNode trnNode = null;
            // Returns the first matching real node whether or not it was found before, so Search
            // always lands on the first match in tree order. The node is recorded once, so Find
            // Next moves past it.
            if (Match(objData as string, objTreeNode.Text) && !IsShadowNode(objTreeNode))
            {
                if (!m_objSearchList.Contains(objTreeNode))
                {
                    m_objSearchList.Add(objTreeNode);
                }
                trnNode = objTreeNode;
            }
            return trnNode;
        }

        private TreeNode MatchNextNodeTextInclusive(TreeNode objTreeNode, object objData)
        {
            TreeNode trnNode = null;
            // Accepts only matches not yet in the list, so each Find Next reaches the next
            // unvisited match in pre-order.
            if (Match(objData as string, objTreeNode.Text) && !IsShadowNode(objTreeNode) && !m_objSearchList.Contains(objTreeNode))
            {
                m_objSearchList.Add(objTreeNode);
                trnNode = objTreeNode;
            }
            return trnNode;
        }

        private TreeNode MatchNodePWObject(TreeNode objTreeNode, object objData)
        {
            // Compares Tags by reference. Shadow nodes share Tags with real nodes, so they are
            // excluded to return the real node.
            if ((PWObject)objTreeNode.Tag != (PWObject)objData || IsShadowNode(objTreeNode))
            {
                return null;
            }
            return objTreeNode;
        }

        /// <summary>
        /// Finds the first Tree node whose text matches the string strText.
        /// The partial match is not case sensitive.
        /// </summary>
        /// <param name="strText">The Character string to search for</param>
        /// <returns>The Treenode that he search relates to.</returns>
        private TreeNode FindNodeInclusive(string strText)
        {
            return RecurseNodes(new RecurseNodesHandler(MatchNodeTextInclusive), strText);
        }

        /// <summary>
        /// Finds a node in a treeview that matches a PWObject.
        /// </summary>
        private TreeNode FindNode(PWObject objPWObject)
        {
            // Returns null when no real node in the database branch carries this exact PWObject,
            // for example for Setup objects or objects shown only under views.
            return FindNode(objPWObject, m_trnRootNode);
        }

        public TreeNode FindNode(PWObject objPWObject, TreeNode objRootNode)
        {
            // Searches objRootNode and the whole subtree below it.
            return RecurseNodes(new RecurseNodesHandler(MatchNodePWObject), objPWObject, objRootNode);
        }

        #endregion

        #region event handlers

        private void ShowFatalException(Exception objException)
        {
            // Hands the exception to the host's showerror command rather than showing it here.
            PlugCmd objPlugCmd = new PlugCmd(this, "Host", "showerror", objException);
            m_objHost.Execute(objPlugCmd);
        }

        /// <summary>
        /// Handles drops onto the treeview.
        /// Which currently we only support internally.
        /// </summary>
        /// <param name="objSender"></param>
        /// <param name="objDragEvent"></param>
        private void trvBrowse_DragDrop(object objSender, System.Windows.Forms.DragEventArgs objDragEvent)
        {
            // All drags show a CommonData.PDAPWObject are currently only supported
            // from the PDA, that is the only place that the copy operation is defined.
            if (objDragEvent.Data.GetDataPresent(typeof(CommonData.PDAPWObject)))
            {
                CommonData.PDAPWObject objPDAPWObject = (CommonData.PDAPWObject)objDragEvent.Data.GetData(
                    typeof(CommonData.PDAPWObject));
                if (objPDAPWObject.DataObjectType != ObjectType.Group)
                {
                    // The drop point is in screen coordinates, so it is converted for the tree. A
                    // drop on empty space goes under the database node.
                    TreeNode objTreeNode = m_objBrowseControl.GetNodeAt(m_objBrowseControl.PointToClient(new Point(objDragEvent.X, objDragEvent.Y)));
                    if (objTreeNode == null)
                    {
                        objTreeNode = m_trnRootNode;
                    }

                    // CopyCEData sets this to say whether it copied the data itself.
                    bool bCEDataCopied = false;

                    // When CopyCEData returns true but did not copy, the object and its direct
                    // children (one level deep) are added under the target here, and the CE file
                    // structure is saved. Any exception in that step is swallowed.
                    if (m_objDataBase.CopyCEData(objPDAPWObject, ref bCEDataCopied))
                    {
                        try
                        {
                            if (!bCEDataCopied)
                            {
                                CommonData.PWObject objNewPWObject = m_objDataBase.AddPWObject(objPDAPWObject.Name,
                                    objPDAPWObject.DataObjectType, (PWObject)objTreeNode.Tag);

                                foreach (PDAPWObject objChildPDAPWObject in objPDAPWObject.Children.ToArray())
                                {
                                    m_objDataBase.AddPWObject(objChildPDAPWObject.Name,
                                        objChildPDAPWObject.DataObjectType, objNewPWObject);
                                }
                                m_objDataBase.SaveCEFileStructure();
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else if (objDragEvent.Data.GetDataPresent(typeof(CommonData.PWObject)))
            {
                // moving or copying a PWObject to a new position
                TreeNode objTreeNode = m_objBrowseControl.GetNodeAt(m_objBrowseControl.PointToClient(new Point(objDragEvent.X, objDragEvent.Y)));
                // A PWObject dropped on empty space is ignored.
                if (objTreeNode == null)
                {
                    return;
                }
                PWObject objDestinationPWObject = (PWObject)objTreeNode.Tag;


                // This handler only changes the database; moving the node in the tree is left to
                // OnMove.
                PWObject objSourcePWObject = (PWObject)(objDragEvent.Data.GetData(typeof(CommonData.PWObject)));

                // Ensure that the destination is legal; views are neither moved nor used as destinations.
                if (m_objDataBase.CanMoveObject(objSourcePWObject, objDestinationPWObject)
                    && !objSourcePWObject.CustomValues.ContainsKey("IsViewRoot")
                    && !objSourcePWObject.CustomValues.ContainsKey("IsView")
                    && !objDestinationPWObject.CustomValues.ContainsKey("IsViewRoot")
                    && !objDestinationPWObject.CustomValues.ContainsKey("IsView"))
                {
                    // place a temp wait cursor here
                    // at it should occur anyway when we now return to the main thread.
                    Cursor curCursorOld = Cursor.Current;
                    Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                    // The wait cursor covers the move, and the previous cursor is restored after
                    // it.
                    m_objDataBase.MovePWObject(objSourcePWObject, objDestinationPWObject, false);

                    Cursor.Current = curCursorOld;
                }
            }
        }

        /// <summary>
        /// Only allows drag and drop onto tree view whenever the source data is a CommonData.PDAPWObject
        /// or a CommonData.PWObject.
        /// </summary>
        /// <param name="objSender"></param>
        /// <param name="e"></param>
        private void trvBrowse_DragEnter(object objSender, System.Windows.Forms.DragEventArgs e)
        {
            // The effect chosen here only shapes the drag cursor; DragDrop checks the data types
            // again.
            if (e.Data.GetDataPresent(typeof(CommonData.PDAPWObject)))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else if (e.Data.GetDataPresent(typeof(CommonData.PWObject)))
            {
                e.Effect = DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Defines the drag action required.  Ie debug accepts PDA CommonData.PWObjects but
        /// not CommonData.PWObjects.  All the others do the opposite.  BrowseControl plugin
        /// accepts all but PDA CommonData.PWObjects since the default.
        /// </summary>
        /// <param name="objSender"></param>
        /// <param name="objItemDragEvent"></param>
        private void trvBrowse_ItemDrag(object objSender, ItemDragEventArgs objItemDragEvent)
        {
            // ObjectType is used as a bit set. A node whose type shares any bit with ViewRoot,
            // View, Database or Group cannot be dragged.
            PWObject tag = (objItemDragEvent.Item as TreeNode).Tag as PWObject;
            if ((tag.DataObjectType & (ObjectType.ViewRoot | ObjectType.View | ObjectType.Database | ObjectType.Group)) == 0)
            {
                // The format string must stay equal to the full name of the PWObject type that
                // DragEnter and DragDrop test with typeof; otherwise drops onto this tree are not
                // recognised.
                DataObject dob = new DataObject("DalleRex.CommonData.PWObject", ((TreeNode)objItemDragEvent.Item).Tag);
                CommonData.PWObject.CallOnDragStart((objItemDragEvent.Item as TreeNode).Tag as CommonData.PWObject);
                // DoDragDrop blocks until the drop ends. A drop onto this tree is handled by
                // trvBrowse_DragDrop.
                this.DoDragDrop(dob, DragDropEffects.Copy | DragDropEffects.Move);
            }
        }
        private void AddBrowseMenuItems(PWObject objOwnerPWObject)
        {
            // Counts the rename and delete items added below, so the separator can be placed just
            // before them.
            int iCount = 0;

            // Sites also get items that clear the phone and serial numbers in their logger
            // configuration.
            if (objOwnerPWObject.DataObjectType == ObjectType.Site)
            {
                m_objContextMenu.MenuItems.Add(new MenuItem(Language.srRemovePhoneNumber, new EventHandler(ClearPhoneNumberClicked)));
                m_objContextMenu.MenuItems.Add(new MenuItem(Language.srRemoveSerialNumber, new EventHandler(ClearSerialNumberClicked)));
            }

            if ((int)objOwnerPWObject.DataObjectType > (int)ObjectType.Database
                && (int)objOwnerPWObject.DataObjectType <= (int)ObjectType.Site)
            {
                // Add rename menu
                mniRename = new MenuItem(Language.srRename, new EventHandler(mniRename_Click));
                m_objContextMenu.MenuItems.Add(mniRename);
                iCount++;
            }
            if ((int)objOwnerPWObject.DataObjectType > (int)ObjectType.Database)
            {
                // Add delete menu
                mniDelete = new MenuItem(Language.srDelete, new EventHandler(mniDelete_Click));
                m_objContextMenu.MenuItems.Add(mniDelete);
                iCount++;
            }
            // A separator is inserted only when other items come before the counted ones. Example:
            // five plug-in items plus rename and delete give Count 7 and iCount 2, so it goes in
            // at index 5. A site with no plug-in items has its phone and serial items first, which
            // gives index 2.
            if (iCount > 0
                && m_objContextMenu.MenuItems.Count > iCount)
            {
                mniSeparator = new PWContextMenuItem("-", ObjectType.Database, this);
                m_objContextMenu.MenuItems.Add(m_objContextMenu.MenuItems.Count - iCount, mniSeparator);
            }
            // View roots get the Edit Views item, which opens the same dialog as the Views menu
            // item.
            switch (objOwnerPWObject.DataObjectType)
            {
                case ObjectType.LoggingFunction:
                    // Nothing.
                    break;
                        
                case ObjectType.ViewRoot:
                    mniEditViews = new MenuItem(Language.srEditViews, new EventHandler(mniEditViews_Click));
                    m_objContextMenu.MenuItems.Add(mniEditViews);
                    iCount++;
                    break;

            }

        }

        private void ClearPhoneNumberClicked(Object sender, EventArgs args)
        {
            // Asks for confirmation, then blanks the phone number in the clicked site's logger
            // configuration and writes it back.
            DialogResult result = MessageBox.Show(m_objHost.MainForm,
                                    Language.srPhoneNumberAreYouSure,
                                    Language.srRemovePhoneNumber,
                                    MessageBoxButtons.OKCancel);

            if (result != DialogResult.OK)
            {
                return;
            }
            // The database comes from the host here, not from the static field.
            DataBase db = m_objHost.GetAppInfo().Database as DataBase;
            LoggerConfig config = db.GetConfigData(
                m_trnClickedNode.Tag as PWObject, true);
            // A site without configuration data is left alone.
            if (config != null)
            {
                config.PhoneNumber = String.Empty;
                config.AcceptChanges();
                db.SetConfigData(config);
                // no events sent to signal about this.
            }
        }

        private void ClearSerialNumberClicked(Object sender, EventArgs args)
        {
            // Same steps as ClearPhoneNumberClicked, for the serial number.
            DialogResult result = MessageBox.Show(m_objHost.MainForm,
                                    Language.srSerialNumberAreYouSure,
                                    Language.srRemoveSerialNumber,
                                    MessageBoxButtons.OKCancel);

            if (result != DialogResult.OK)
            {
                return;
            }
            DataBase db = m_objHost.GetAppInfo().Database as DataBase;
            LoggerConfig config = db.GetConfigData(
                m_trnClickedNode.Tag as PWObject, true);
            if (config != null)
            {
                config.SerialNumber = String.Empty;
                config.AcceptChanges();
                db.SetConfigData(config);
            }
        }

        /// <summary>
        /// Causes the node to be expanded or collapsed depending upon 
        /// the CommonData.PWObject concerned.
        /// </summary>
        /// <param name="a_objPWObject">The PWObject whose node is expanded or collapsed.</param>
        /// <param name="a_Dummy">Not used.</param>
        /// <param name="bPWObjectStart">Not used.</param>
        private PWObject ExpandItem(PWObject a_objPWObject, object a_Dummy, bool bPWObjectStart)
        {
            // Used as a RecurseObjects callback after each build. Objects without a node, such as
            // Setup objects, are skipped. The method returns null each time.
            TreeNode objTreeNode = FindNode(a_objPWObject);

            if (objTreeNode != null)
            {
                if (a_objPWObject.IsExpanded)
                {
                    objTreeNode.Expand();
                }
                else
                {
                    objTreeNode.Collapse();
                }
            }

            return null;
        }

        private void GetSelectedLoggedData(ref PlugCmd a_objPlugCmd)
        {
            // Collects data for every logging function at or below the selected object. Any
            // failure, including having no selection, goes to the host's error display.
            try
            {
                ArrayList listItems = new ArrayList();
                m_objDataBase.RecurseObjects(new RecurseObjectsHandler(ReturnSelectedLoggedData), (PWObject)m_objBrowseControl.SelectedNode.Tag, listItems);
                // ArgOut is a flat list of pairs. With two logging functions below the selection
                // it holds PW1, LF1, PW2, LF2.
                a_objPlugCmd.ArgOut = listItems;
            }
            catch (Exception exception)
            {
                ShowFatalException(exception);
            }
        }

        /// <summary>
        /// Get the logging information associated with the PWObject
        /// 
        /// </summary>
        /// <param name="objPW">The PWObject for which we wish the Loggin function.</param>
        /// <param name="listItems">ArrayList where we append the PWObject and the LoggingFunction</param>
        private PWObject ReturnSelectedLoggedData(PWObject objPW, object listItems, bool bPWObjectStart)
        {
            // Objects other than logging functions are passed over. A logging function without
            // logged data adds nothing and shows a message box, once for each such function. The
            // method always returns null.
            PWObject pwReturnValue = null;
            try
            {
                if (objPW.DataObjectType == ObjectType.LoggingFunction)
                {
                    LoggingFunction objLoggingFunction = m_objDataBase.GetLoggedData(objPW);
                    if (objLoggingFunction != null)
                    {
                        ((ArrayList)listItems).Add(objPW);
                        ((ArrayList)listItems).Add(objLoggingFunction);
                    }
                    else
                    {
                        MessageBox.Show(Language.srNoSuitableDataFound);
                    }
                }
            }
            catch (Exception exception)
            {
                ShowFatalException(exception);
            }

            return pwReturnValue;
        }

        private void GetImages(ref PlugCmd a_objPlugCmd)
        {
            // Hands out the tree's own image list, so later icon changes through Exec also reach
            // the caller.
            a_objPlugCmd.ArgOut = imgBrowseList;
        }

        /// <summary>
        /// The PlugCmd arg in has a two element ArrayList in it; the site name and the logging function
        /// name.  The two element ArrayList is converted into a X element ArrayList out with the
        /// database objects and they're config infos in it.
        /// </summary>
        /// <param name="a_objPlugCmd"></param>
        private void GetPWObject(ref PlugCmd a_objPlugCmd)
        {
            try
            {
                // ArgIn must be an ArrayList of at least two items: the site name, then the
                // logging function name.
                string strSiteName = ((ArrayList)a_objPlugCmd.ArgIn)[0].ToString();
                string strLoggingFunctionName = ((ArrayList)a_objPlugCmd.ArgIn)[1].ToString();

                // The site is looked up without a parent; the logging function is looked up under
                // that site.
                PWObject objSitePWObject = m_objDataBase.FindObject(strSiteName, ObjectType.Site,
                    null, false);

                PWObject objLoggingFunctionPWObject = m_objDataBase.FindObject(strLoggingFunctionName,
                    ObjectType.LoggingFunction, objSitePWObject, false);

                LoggingFunction objLoggingFunction = null;
                if (objLoggingFunctionPWObject != null)
                {
                    objLoggingFunction = m_objDataBase.GetLoggedData(objLoggingFunctionPWObject);
                }
                else
                {
                    // If no logging function is found, the site takes its place. Examples: ("S1",
                    // "LF1") with both found gives [LF1 object, its LoggingFunction]; ("S1", "x")
                    // with no such function gives [S1 object]. A function that is found but has no
                    // logged data gives [LF1 object] alone.
                    objLoggingFunctionPWObject = objSitePWObject;
                }

                ArrayList returnData = new ArrayList();
                returnData.Add(objLoggingFunctionPWObject);
                if (objLoggingFunction != null)
                {
                    returnData.Add(objLoggingFunction);
                }

                a_objPlugCmd.ArgOut = returnData;
            }
            catch (Exception exception)
            {
                ShowFatalException(exception);
            }
        }

        private void GetSelectedPWObject(ref PlugCmd a_objPlugCmd)
        {
            try
            {
                // Returns [selected object], or [object, LoggingFunction] for a logging function
                // with logged data. With no selection, the method ends in the catch and the host's
                // error display.
                PWObject objPWObject = (PWObject)m_objBrowseControl.SelectedNode.Tag;

                LoggingFunction objLoggingFunction = null;
                if (objPWObject.DataObjectType == ObjectType.LoggingFunction)
                {
                    objLoggingFunction = m_objDataBase.GetLoggedData(objPWObject);
                }

                ArrayList returnVal = new ArrayList();
                returnVal.Add(objPWObject);
                if (objLoggingFunction != null)
                {
                    returnVal.Add(objLoggingFunction);
                }

                a_objPlugCmd.ArgOut = returnVal;
            }
            catch (Exception exception)
            {
                ShowFatalException(exception);
            }
        }

        /// <summary>
        /// Merge the given icon with the new small icon in the.
        /// with the deleted *.ico file.
        /// </summary>
        /// <param name="objIconBitmap">Image to be merged</param>
        /// <param name="strMergeDescription">Name of the embedded icon resource to draw on top.</param>
        /// <returns>Merged smallicon Bitmap</returns>
        private Bitmap MergeIcon(Bitmap objIconBitmap, 
            string strMergeDescription)
        {
            // ensure that the non-valid colour is not the same as the 16,16 pixel colour.
            objIconBitmap.MakeTransparent(objIconBitmap.GetPixel(0, 0));
            // The base bitmap is drawn on in place and returned, so the caller's own bitmap
            // changes.
            Graphics grp = Graphics.FromImage(objIconBitmap);

            // strMergeDescription is the name of a manifest resource in this assembly; an unknown
            // name gives no stream to build the icon from.
            Icon objMergeIcon = new Icon(System.Reflection.Assembly.GetExecutingAssembly().
                    GetManifestResourceStream(strMergeDescription));

            // Convert the delete icon to a small icon and make a bitmap.
            objMergeIcon = new Icon(objMergeIcon, 16, 16);
            Bitmap objMergeBitmap = objMergeIcon.ToBitmap();

            // Ensure that the non-valid colour is not the same as the 13,13 pixel colour
            // (which is pretty much t'only place it's different).
            objMergeBitmap.MakeTransparent(objMergeBitmap.GetPixel(13, 13));

            // Overdraw the delete icon (containing an X) on top.
            grp.DrawImage(objMergeBitmap, 0, 0);

            return objIconBitmap;
        }

        /// <summary>
        /// Merge the given icon with the new small icon in theet mode.
        /// with the deleted *.ico file.
        /// </summary>
        /// <param name="objIcon">Image to be merged</param>
        /// <returns>Merged smallicon Bitmap</returns>
        private System.Drawing.Bitmap AddDeleteIcon(Icon objIcon)
        {
            return AddDeleteIcon(objIcon.ToBitmap());
        }

        private System.Drawing.Bitmap AddDeleteIcon(System.Drawing.Bitmap objIconBitmap)
        {
            // Overlays the embedded delete icon. The ToolBars getter uses it for the remove-site
            // and remove-logging-function images.
            return MergeIcon(objIconBitmap,
                    "BrowseControl.Delete.ico");
        }

        private System.Drawing.Bitmap AddErrorIcon(Icon objIcon)
        {
            return AddErrorIcon(objIcon.ToBitmap());
        }

        private System.Drawing.Bitmap AddErrorIcon(System.Drawing.Bitmap objIconBitmap)
        {
            return MergeIcon(objIconBitmap, "BrowseControl.Error.ico");
        }


        private void AddContextMenu(CommonData.PWObject objOwnerPWObject, PWContextMenuItem[] arMenuItems)
        {
            foreach (PWContextMenuItem item in arMenuItems)
            {
                // Item types are bit sets. An item is included when its ObjectType contains every
                // bit of the owner's type, so an item typed Site | LoggingFunction appears on a
                // LoggingFunction node.
                if ((item.ObjectType & objOwnerPWObject.DataObjectType) == objOwnerPWObject.DataObjectType)
                {
                    ((MenuItem)item).Click += new EventHandler(mniContextMenuItem_Click);
                    // The MenuItem Click of the item and of each sub-item is routed to
                    // mniContextMenuItem_Click, which then raises the item's own Click for the
                    // plug-in.
                    if (item.MenuItems.Count > 0)
                    {
                        foreach (PWMenuItem subItem in item.MenuItems)
                        {
                            subItem.Click += new EventHandler(mniContextMenuItem_Click);
                        }
                    }
                    m_objContextMenu.MenuItems.Add(item);
                }
            }
        }
        #endregion

        #region events

        /// <summary>
        /// Build the database.
        /// </summary>
        public void InitialiseDataBase()
        {
            // When Init got no database from the host, every plug-in is asked with getdatabase,
            // and the first reply whose ArgOut is a DataBase is used.
            if (m_objDataBase == null)
            {
                // find the database
                PlugCmd objPlugCmd = new PlugCmd(this, "DataBase", "getdatabase", null);
                ArrayList arPlugins;
                m_objHost.ExecuteReturn(objPlugCmd, out arPlugins);
                foreach (object pw in arPlugins)
                {
                    if (pw is PlugCmd && ((PlugCmd)pw).ArgOut is DataBase)
                    {
                        m_objDataBase = (DataBase)((PlugCmd)pw).ArgOut;
                        break;
                    }
                }
            }

            // Set up event handlers.
            DataBase.Initialising = true;
            // The build start and finish handlers must be in place before PopulateData, which
            // raises those events.
            m_objDataBase.OnBuildDatabaseStartEventHandler += new BuildDatabaseStartEventHandler(OnBuildDatabaseStart);
            m_objDataBase.OnBuildDatabaseFinishEventHandler += new BuildDatabaseFinishEventHandler(OnBuildDatabaseFinish);
            m_objDataBase.OnViewNameChanged += new ViewNameChangedHandler(m_objDataBase_OnViewNameChanged);
            m_objDataBase.OnViewAdded += new ViewAddedHandler(m_objDataBase_OnViewAdded);
            m_objDataBase.OnViewRemoved += new ViewRemovedHandler(m_objDataBase_OnViewRemoved);


            // Loads the data, which builds the tree through the build events; Sort then orders the
            // result.
            m_objDataBase.PopulateData(true);
            m_objBrowseControl.Sort();
        }

        private void m_objBrowseControl_AfterExpand(object sender, TreeViewEventArgs e)
        {
            // Saves the node's expansion into its PWObject, and for a view node into its
            // DynamicGroup as well, so the next rebuild restores it.
            PWObject obj = (PWObject)e.Node.Tag;
            obj.IsExpanded = e.Node.IsExpanded;

            if (obj.CustomValues.ContainsKey("IsView"))
            {
                DalleRex.DataBaseLibrary.DynamicGroups.DynamicGroup dg = obj.CustomValues["View"] as DalleRex.DataBaseLibrary.DynamicGroups.DynamicGroup;
                dg.IsExpanded = e.Node.IsExpanded;
            }
        }

        private void m_objBrowseControl_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            // Same as m_objBrowseControl_AfterExpand, run after a collapse.
            PWObject obj = (PWObject)e.Node.Tag;
            obj.IsExpanded = e.Node.IsExpanded;

            if (obj.CustomValues.ContainsKey("IsView"))
            {
                DalleRex.DataBaseLibrary.DynamicGroups.DynamicGroup dg = obj.CustomValues["View"] as DalleRex.DataBaseLibrary.DynamicGroups.DynamicGroup;
                dg.IsExpanded = e.Node.IsExpanded;
            }
        }

        private void trvBrowse_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Buttons are refreshed on every key release, so keyboard navigation keeps them in
            // step with SelectedNode.
            GreyButtons(m_objBrowseControl.SelectedNode);

            // Delete acts on m_trnClickedNode, the node last pressed with the mouse, not on
            // SelectedNode.
            if (e.KeyCode == Keys.Delete && m_trnClickedNode != null)
            {
                // The next sibling is read before the deletion removes this node from the tree. It
                // is null at the end of a level.
                TreeNode nextNode = m_trnClickedNode.NextNode;
                PWObject pw = (PWObject)m_trnClickedNode.Tag;
                // The Database, Views root and view nodes cannot be deleted from the keyboard.
                // Delete asks for confirmation and reports whether the removal ran.
                if (pw.DataObjectType != ObjectType.Database
                    && pw.DataObjectType != ObjectType.ViewRoot
                    && pw.DataObjectType != ObjectType.View
                    && Delete(pw))
                {
                    // now we deleted... select the next node in the tree
                    m_trnClickedNode = nextNode;
                }
            }
        }

        private void m_objBrowseControl_DragOver(object sender, DragEventArgs e)
        {
            // Note that the points are in screen co-ordinates.
            Point point = this.PointToClient(new Point(e.X, e.Y));

            // Scrolls automatically during a drag. iH is the distance from the pointer to the
            // bottom of the control. Example with Height 200: at Y 150, iH is 50, below 100, so
            // the next visible node is scrolled into view. At Y 10, iH is 190, above 200 / 1.1
            // (about 181.8), so the node two above is scrolled into view.
            TreeNode trnCurrentTreeNode = m_objBrowseControl.GetNodeAt(point.X, point.Y);


            // avoid scrolling before selecting the tree node!
            if (trnCurrentTreeNode != null)
            {
                int iH = this.Height - point.Y;

                // if mouse event position is in the lower half of the control scroll down
                if (iH < this.Height / 2 && iH > 0)
                {
                    if (trnCurrentTreeNode.NextVisibleNode != null)
                    {
                        trnCurrentTreeNode.NextVisibleNode.EnsureVisible();
                    }
                }

                if (iH > this.Height / 1.1 && iH < this.Height)
                {
                    if (trnCurrentTreeNode.PrevVisibleNode != null)
                    {
                        if (trnCurrentTreeNode.PrevVisibleNode.PrevVisibleNode != null)
                        {
                            trnCurrentTreeNode.PrevVisibleNode.PrevVisibleNode.EnsureVisible();
                        }
                    }
                }
            }
        }

        private void m_objBrowseControl_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Logging functions and the database cannot be renamed from the browse control
            PWObject objPW = (PWObject)e.Node.Tag;
            // Other types, including views, can enter edit mode; EditLabel decides whether the new
            // name is accepted.
            if (objPW.DataObjectType == ObjectType.LoggingFunction ||
                objPW.DataObjectType == ObjectType.Database)
            {
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// Standard context menu handler.
        /// Handles the extra events for the browsecontrol plug-in.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mniContextMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Only PWContextMenuItem senders are expected. Anything else fails the cast and
                // goes to the host's error display.
                PWContextMenuItem cm = (PWContextMenuItem)sender;
                if (m_trnClickedNode != null)
                {
                    PWObject objPWObject = (PWObject)m_trnClickedNode.Tag;
                    // Call the client application using the PlugCmd.

                    if (cm.Text == Language.srProperties || cm.Text == Language.srCreateDerivedSite)
                    {

                        // Items are recognised by their displayed text, so these checks depend on
                        // the same localized strings the popup used to build the items.
                        bool create = cm.Text == Language.srCreateDerivedSite ? true : false;

                        Valmebex.DerivedSite.DerivedSiteView.ShowInstance(m_objDataBase, objPWObject,
                            m_objHost, create);
                    }
                    else if (cm.Text == Language.srMap)
                    {
                        MapForm.ShowInstance(m_objDataBase, objPWObject, m_objHost, this);                       
                    }
                    else if (cm.ObjectType == ObjectType.Database ||
                        ((cm.ObjectType & ObjectType.LoggingFunction) == ObjectType.LoggingFunction && DataBase.ContainsLoggingFunctions(objPWObject, m_objHost))
                        || ((cm.ObjectType & ObjectType.Site) == ObjectType.Site && DataBase.ContainsSites(objPWObject, m_objHost))
                        || ((cm.ObjectType & ObjectType.EventConfiguration) == ObjectType.EventConfiguration && DataBase.ContainsEvents(objPWObject, m_objHost)))
                    {
                        // Reached when the item is typed for the database, or when the clicked
                        // object contains sites, logging functions or events matching the item's
                        // type bits. Old-style items send a sentpwobject command to the plug-in
                        // that supplied them.
                        if (cm.OldStyleTrigger)
                        {
                            PlugCmd objPlugCmd = new PlugCmd(this, cm.SourcePlugIn.PlugID, "sentpwobject", objPWObject);
                            m_objHost.Execute(objPlugCmd);
                        }

                        // This Click is the item's own delegate, separate from the MenuItem Click
                        // event that led here. It is raised only when the plug-in attached a
                        // handler.
                        if (cm.Click != null) // good old .NET - wires up on both sides - pain if you forget sometimes.
                        {
                            cm.Click(this, new PWContextMenuClickedEventArgs(objPWObject));
                        }
                    }
                    else
                    {
                        // don't pass unsuitable items to plugins
                        // but do accept that the user might wish to do something.
                        MessageBox.Show(string.Format("{0}\n{1}",
                            objPWObject.Name, Language.srNoSuitableDataFound), Language.srDalleRex,
                            MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowFatalException(ex);
            }
        }

        private void trvBrowse_MouseDown(object a_objSender, System.Windows.Forms.MouseEventArgs a_MouseEvent)
        {
            // The mouse coordinates are already in the tree's client space. Pressing on empty
            // space stores null, which makes the popup show an empty menu.
            m_trnClickedNode = m_objBrowseControl.GetNodeAt(a_MouseEvent.X, a_MouseEvent.Y);
        }

        /// <summary>
        /// Clears the context menu collection and then resets it depending on what node is
        /// selected.
        /// 
        /// Derived sites can be built on groups/subgroups and sites but not on derived sites
        /// or port sensors.
        /// </summary>
        private void m_objContextMenu_Popup(object a_objSender, EventArgs a_EventArgs)
        {
            string site = "";
            try
            {
                // The menu is rebuilt from scratch on every popup, from the object of the clicked
                // node.
                if (m_trnClickedNode != null)
                {
                    PWObject pwObject = m_trnClickedNode.Tag as PWObject;

                    m_objContextMenu.MenuItems.Clear();
                    if (pwObject != null)
                    {
                        // Plug-in items are requested for the logger family of the object's
                        // associated site, if it has one.
                        if (pwObject.GetAssociatedSite() != null)
                        {
                            site = pwObject.GetAssociatedSite().LoggerFamily;
                        }
                        PWContextMenuItem[] items =
                            m_objHost.GetPlugInContextMenuItems(site, pwObject);

                        ArrayList arr = new ArrayList(items);

                        // The extra items built here are created with pwObject.DataObjectType as
                        // their type.
                        if (pwObject.IsDerivedSite)
                        {
                            PWContextMenuItem mi = new PWContextMenuItem(Language.srProperties,
                                pwObject.DataObjectType, this);
                            mi.Text = Language.srProperties;
                            arr.Add(mi);
                        }

                        if (pwObject.DataObjectType == ObjectType.Group ||
                            pwObject.DataObjectType == ObjectType.SubGroup ||
                            pwObject.DataObjectType == ObjectType.Database)
                        {
                            PWContextMenuItem mi = new PWContextMenuItem(Language.srCreateDerivedSite,
                                pwObject.DataObjectType, this);
                            mi.Text = Language.srCreateDerivedSite;
                            arr.Add(mi);
                        }

                        if (pwObject.CanMap() && M_bMappingEnabled)
                        {
                            PWContextMenuItem mi = new PWContextMenuItem(Language.srMap,
                                pwObject.DataObjectType, this);
                            mi.Text = Language.srMap;
                            arr.Add(mi);
                        }

                        // The list is copied back into the array type that AddContextMenu takes.
                        items = new PWContextMenuItem[arr.Count];
                        for (int i = 0; i < arr.Count; i++)
                        {
                            items[i] = arr[i] as PWContextMenuItem;
                        }

                        // May be some menu item stuff here for the browsecontrol
                        AddContextMenu(pwObject, items);

                        // Rename, delete and the other browse items come after the plug-in items,
                        // so they appear at the bottom.
                        AddBrowseMenuItems(pwObject);

                        GreyButtons(m_trnClickedNode);
                    }
                }
                else
                {
                    m_objContextMenu.MenuItems.Clear();
                }
            }
            catch
            {
            }
        }

        private void m_mniViews_Click(object sender, EventArgs e)
        {
            // The dialog edits deep copies, so cancelling leaves the live views untouched. On OK
            // the database receives the edited list through UpdateViews.
            List<DalleRex.DataBaseLibrary.DynamicGroups.DynamicGroup> objViews = new List<DalleRex.DataBaseLibrary.DynamicGroups.DynamicGroup>();
            foreach (DalleRex.DataBaseLibrary.DynamicGroups.DynamicGroup view in m_objDataBase.Views)
            {
                objViews.Add(view.DeepCopy());
            }
            CreateViews createviews = new CreateViews(objViews);
            if (createviews.ShowDialog(m_objHost.GetAppInfo().FormTop as System.Windows.Forms.IWin32Window) == System.Windows.Forms.DialogResult.OK)
            {
                m_objDataBase.UpdateViews(createviews.Views);
            }
        }
        #region delete
        private void mniDelete_Click(object a_objSender, EventArgs a_EventArgs)
        {
            if (m_trnClickedNode != null)
            {
                Delete((PWObject)m_trnClickedNode.Tag);
            }
        }

        /// <summary>
        /// workaround to avoid ChildContexMenu piggy backiness.
        /// </summary>
        private void mniEditViews_Click(object a_objSender, EventArgs a_EventArgs)
        {
            m_mniViews_Click(a_objSender, a_EventArgs);
        }


        private bool Delete(PWObject pwObject)
        {
            // Returns true only when RemovePWObject was called and did not throw. A cancelled
            // prompt, a blocked virtual-site case or an exception gives false. The prompt text and
            // the removed object come from m_trnClickedNode, whose Tag every caller in this class
            // also passes as pwObject.
            bool blDeleted = false;
            try
            {
                // Groups and subgroups get a plain warning prompt. All other types get the longer
                // prompt, which names dependent derived sites.
                if (pwObject.DataObjectType == ObjectType.Group ||
                    pwObject.DataObjectType == ObjectType.SubGroup)
                {
                    if (MessageBox.Show(Language.srDeletionof + " " + m_trnClickedNode.Text + " " + Language.srAreYouSure, Language.srDelete + " " + m_trnClickedNode.Text,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                    {
                        m_objDataBase.RemovePWObject((PWObject)m_trnClickedNode.Tag);
                        blDeleted = true;
                    }
                }
                else
                {
                    string txt;
                    txt = Language.srConfirmDeletion + " " + m_trnClickedNode.Text + " " +
                            Language.srFromDataBase; // tell the user that we're about to 
                    // if we are going to delete a derived site then remind the user that
                    // its derivation may also be removed if its a source site.
                    System.Collections.Generic.List<PWObject> pwDependentObjects = pwObject.Select(delegate(PWObject pwObject2)
					{
						return pwObject2.IsDerivedSite;
					}, true);

                    // Example: two dependent derived sites A and B add srThe_derived, srSites, "
                    // 'A', 'B'", srAre and the dependency text. A comma follows every name but the
                    // last.
                    if (pwDependentObjects.Count > 0)
                    {
                        txt += ".\n" + Language.srThe_derived + " " +
                            (pwDependentObjects.Count == 1 ? Language.srSite : Language.srSites);

                        int i = 0;
                        foreach (PWObject pw in pwDependentObjects)
                        {
                            txt += " '" + pw.Name + "'" + (pwDependentObjects.Count > 1 &&
                                i < pwDependentObjects.Count - 1 ? "," : "");
                            i++;
                        }

                        txt += " " + (pwDependentObjects.Count == 1 ? Language.srIs : Language.srAre) +
                            " " + Language.srDependent_on_this_node_and_will_be_removed_as_well;

                    }

                    // Prompt the user for confirmation of the delete operation.
                    if (MessageBox.Show(txt, Language.srDelete + " " + m_trnClickedNode.Text,
                    MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        // ensure that a virtual companion gets killed off (one way only) when
                        // we remove the real site

                        bool doit = true;
                        // A site blocks its own deletion when four things hold: its configuration
                        // file name contains .virtual.setup.xml, it is the configuration's named
                        // site, the configuration has a virtual site, and that virtual site still
                        // exists under the manager root. The user is then told to remove the
                        // associated site first.
                        PWObject site = (PWObject)m_trnClickedNode.Tag;
                        if (site.DataObjectType == ObjectType.Site)
                        {
                            LoggerConfig config = m_objDataBase.GetConfigData(site, true);
                            if (config != null &&
                                // new production site
                                config.FileName.IndexOf(".virtual.setup.xml") >= 0
                                // and it is the real site.
                                && site.Name == config.SiteName
                                // and it is the base site
                                && config.HasVirtualSite
                                // and the virtual one is still there.
                                && m_objDataBase.Manager.ObjectExists(config.VirtualSiteName,
                                ObjectType.Site, m_objDataBase.Manager.Root))
                            {
                                MessageBox.Show(string.Format("{0} {1} {2}",
                                    Language.srAssociatedSite,
                                    config.VirtualSiteName,
                                    Language.srNeedsRemoving));
                                doit = false;
                            }
                        }

                        // phew! that was worth the trouble:
                        if (doit)
                        {
                            m_objDataBase.RemovePWObject((PWObject)m_trnClickedNode.Tag);
                            blDeleted = true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions from the database only show their message, and the method then
                // returns false.
                MessageBox.Show(exception.Message, Language.srDalleRex);
            }
            return blDeleted;
        }
        #endregion

        /// <summary>
        /// Handles the menu item that the browsecontrol plug-in produced;
        /// this is identical to the context menu (for some reason)</summary>
        /// <param name="a_objSender"></param>
        /// <param name="a_EventArgs"></param>
        private void mniDeleteMenuItem_Click(object a_objSender, EventArgs a_EventArgs)
        {
            // The main-menu Delete works on m_trnClickedNode, just as the context menu does.
            mniDelete_Click(null, null);
        }

        private void mniBulkDeleteMenuItem_Click(object a_objSender, EventArgs a_EventArgs)
        {
            // Nothing to do while the database node has no children.
            if (m_trnRootNode.Nodes.Count < 1)
            {
                return;
            }
            try
            {
                BulkDeleteFrm activateMenu = new BulkDeleteFrm(m_objDataBase);
                // Each top-level node under the database node is handed to the dialog as a root,
                // and the dialog works on the database directly.
                foreach (TreeNode tree in m_trnRootNode.Nodes)
                {
                    activateMenu.AddRoot(tree);
                }
                activateMenu.ShowDialog();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        private void mniBulkMoveMenuItem_Click(object a_objSender, EventArgs a_EventArgs)
        {
            if (m_trnRootNode.Nodes.Count < 1)
            {
                return;
            }
            try
            {
                BulkMoveFrm activateMenu = new BulkMoveFrm(m_objDataBase);
                // The whole database node is the destination tree, while its top-level children
                // are the sources.
                activateMenu.AddDestinationRoot(m_trnRootNode);
                foreach (TreeNode tree in m_trnRootNode.Nodes)
                {
                    activateMenu.AddRoot(tree);
                }
                activateMenu.ShowDialog();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Handles the menu item that the browsecontrol plug-in produced;
        /// this is identical to the context menu (for some reason)
        /// </summary>
        /// <param name="a_objSender"></param>
        /// <param name="a_EventArgs"></param>
        private void mniRenameMenuItem_Click(object a_objSender, EventArgs a_EventArgs)
        {
            mniRename_Click(a_objSender, a_EventArgs);
        }
        private void mniRename_Click(object a_objSender, EventArgs a_EventsArgs)
        {
            if (m_trnClickedNode != null)
            {
                // Label editing is switched on just for this edit; EditLabel restores the previous
                // setting from bOldLabelEdit.
                if (!m_trnClickedNode.IsEditing)
                {
                    bOldLabelEdit = m_objBrowseControl.LabelEdit;	// Store the status of the browse label edit state.
                    m_objBrowseControl.LabelEdit = true;
                    m_trnClickedNode.BeginEdit();
                }
            }
        }

        /// <summary>
        /// Allows the user to change a *set* of logging functions that
        /// have the same 
        /// </summary>
        /// <param name="a_objSender"></param>
        /// <param name="a_EventsArgs"></param>
        private void m_mniChangeTypeMenuItem_Click(object a_objSender, EventArgs a_EventsArgs)
        {
            try
            {
                // The host builds the form through this plug-in's CreateForm with
                // FormID.FormatDataType, and the logging function is then also set on the form
                // directly. Without logged data only a message is shown; a null clicked node ends
                // in the catch.
                LoggingFunction loggingFunction = m_objDataBase.GetLoggedData((PWObject)m_trnClickedNode.Tag);
                if (loggingFunction != null)
                {
                    FormatDataTypeForm objFormatDataTypeForm = (FormatDataTypeForm)
                        m_objHost.CreatePlugInForm(this, (int)FormID.FormatDataType,
                                                    loggingFunction, PlugInFormFlags.None);

                    objFormatDataTypeForm.LoggingFunction = loggingFunction;
                }
                else
                {
                    MessageBox.Show(Language.srNoSuitableDataFound);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Language.srDalleRex);
            }
        }

        private enum FormID
        {
            /// <summary>
            /// Form number shared by m_mniChangeTypeMenuItem_Click and CreateForm.
            /// </summary>
            FormatDataType = 0,
        }

        // set default combobox state when starting a fresh search.
        private void btnSearch_Click(object sender, EventArgs e)
        {
            // Empty text is refused, since Match would accept every node.
            if (m_objcomboSearch.Text == "")
            {
                System.Windows.Forms.MessageBox.Show(Language.srPleaseTypeSearchText, Language.srSearchError,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The visited list is kept only when the text is unchanged and the selection is still
            // the node the last Search picked. Otherwise the search starts over.
            if (m_objcomboSearch.Text != m_strLastSearch || m_objBrowseControl.SelectedNode != m_objSelectedNodeOnSearch)
            {
                m_objSearchList.Clear();
            }

            m_strLastSearch = m_objcomboSearch.Text;

            // Finds the first match in tree order; the Views branch and shadow nodes are excluded.
            TreeNode objTreeNode = FindNodeInclusive(m_objcomboSearch.Text);

            if (objTreeNode != null)
            {
                m_objSelectedNodeOnSearch = objTreeNode;

                GreyButtons(objTreeNode);

                m_objBrowseControl.SelectedNode = objTreeNode;
                m_objBrowseControl.Focus();
                // New search text is put at the top of the history, and Find Next is enabled.
                if (!m_objcomboSearch.Items.Contains(m_objcomboSearch.Text))
                {
                    m_objbtnFindNext.Enabled = true;
                    m_objcomboSearch.Items.Insert(0, m_objcomboSearch.Text);
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(string.Format("{0} {1} {2}",
                     Language.srUnableToFindMatch, m_objcomboSearch.Text,
                     Language.srPleaseReType), Language.srSearchError,
                     MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // History is written after every Search, whether or not it found a match.
            SaveSearch();
        }

        /// <summary>
        /// Set in the constructor before LoadSearch runs; SaveSearch creates its folder when it is
        /// missing.
        /// </summary>
        private string m_strSearchFilePath;

        private void SaveSearch()
        {
            try
            {
                // The file is rewritten from scratch each time.
                if (System.IO.File.Exists(m_strSearchFilePath))
                {
                    System.IO.File.Delete(m_strSearchFilePath);
                }

                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(m_strSearchFilePath));
                System.IO.TextWriter objSearchSaveFile = new System.IO.StreamWriter(m_strSearchFilePath);

                // Only the first 100 history entries are written, so with 150 entries the last 50
                // are left out of the file. Entries added by Search sit at the front.
                for (int i = 0; i < 100 && i < m_objcomboSearch.Items.Count; i++)
                {
                    string strSearch = m_objcomboSearch.Items[i] as string;
                    if (strSearch != null)
                    {
                        objSearchSaveFile.WriteLine(strSearch);
                    }
                }
                objSearchSaveFile.Close();
            }
            catch (Exception exception)
            {
                // A failure only shows a message; the search itself is unaffected.
                MessageBox.Show("Failed to save search value\r\n" + exception.Message);
            }
        }

        /// <summary>
        /// Loads the browse window search file containing the latest search terms. 
        /// </summary>
        private void LoadSearch()
        {
            try
            {
                // Lines go into the combo in file order, so the saved order is kept. A missing
                // file leaves the history empty.
                if (System.IO.File.Exists(m_strSearchFilePath))
                {
                    System.IO.TextReader objSearchLoadFile = new System.IO.StreamReader(m_strSearchFilePath);

                    while (true)
                    {
                        string strSearch = objSearchLoadFile.ReadLine();
                        if (strSearch == null)
                        {
                            break;
                        }
                        m_objcomboSearch.Items.Add(strSearch);
                    }
                    objSearchLoadFile.Close();
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show("Failed to load search value\r\n" + exception.Message);
            }
        }

        private void btnFindNext_Click(object sender, EventArgs e)
        {
            // Find Previous is enabled as soon as Find Next is used.
            m_objbtnFindPrevious.Enabled = true;
            TreeNode trnTreeNode;
            // Continues from the visited list. Nodes already found are skipped, so the result is
            // the next match in tree order.
            trnTreeNode = RecurseNodes(new RecurseNodesHandler(MatchNextNodeTextInclusive), m_objcomboSearch.Text);
            if (trnTreeNode != null)
            {
                m_objBrowseControl.SelectedNode = trnTreeNode;
                m_objBrowseControl.Focus();
                // Unlike Search, this adds new text at the end of the history.
                if (!m_objcomboSearch.Items.Contains(m_objcomboSearch.Text))
                {
                    m_objbtnFindNext.Enabled = true;
                    m_objcomboSearch.Items.Add(m_objcomboSearch.Text);
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(string.Format("{0} {1} {2}",
                    Language.srMatchesWithString, m_objcomboSearch.Text,
                    Language.srHaveBeenFound), Language.srSearchFinished, MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                // When no unvisited match remains, the button is disabled. Only Search adding a
                // new history entry, or Find Previous, enables it again.
                m_objbtnFindNext.Enabled = false;
            }
        }

        /// <summary>
        /// Position counter used inside btnFindPrevious_Click; both that method and text changes
        /// reset it to zero.
        /// </summary>
        private int m_intObjectCount = 0;

        private void btnFindPrevious_Click(object sender, EventArgs e)
        {
            m_intObjectCount = 0;
            // Finds the selected node in the visited list, removes it and selects the entry before
            // it, so Find Next can reach it again. Example: with list A, B, C and C selected,
            // counting reaches 3 at C; C is removed, the count drops to 2, and list[1], B, is
            // selected. Repeating down to A empties the list and shows the end message. If the
            // selection is not in the list, nothing happens.
            foreach (TreeNode objNode in m_objSearchList)
            {
                m_intObjectCount = m_intObjectCount + 1;
                if (m_objBrowseControl.SelectedNode == objNode)
                {
                    // Both branches break right after the removal, so the enumerator is never
                    // advanced over the changed list.
                    m_objSearchList.Remove(objNode);
                    m_intObjectCount = m_intObjectCount - 1;
                    if (m_intObjectCount <= 0)
                    {
                        System.Windows.Forms.MessageBox.Show(string.Format("{0} {1} {2}",
                            Language.srMatchesWithString, m_objcomboSearch.Text,
                            Language.srHaveBeenFound), Language.srSearchFinished, MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        m_objbtnFindPrevious.Enabled = false;
                        break;
                    }

                    TreeNode trnTreeNodePrevious = (TreeNode)(m_objSearchList[m_intObjectCount - 1]);
                    m_objBrowseControl.SelectedNode = trnTreeNodePrevious;
                    m_objBrowseControl.Focus();
                    m_objbtnFindNext.Enabled = true;
                    m_intObjectCount = 0;
                    break;
                }
            }
        }

        private void comboSearch_TextChanged(object sender, EventArgs e)
        {
            // Any edit of the text forgets the visited nodes, so the next search starts from the
            // top.
            m_objSearchList.Clear();
            m_intObjectCount = 0;
        }

        private void comboSearch_KeyPressed(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == ((char)Keys.Enter))
            {
                // Enter runs Search, and Handled stops the combo from processing the key any
                // further.
                btnSearch_Click(sender, null);
                e.Handled = true;
            }
        }

        private void trvBrowse_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                if (m_trnClickedNode != null)
                {
                    // Derived sites open their derived-site view. Other objects that contain
                    // logging functions send the showsstest command, with the object, to another
                    // plug-in. Errors go to the host's error display.
                    PWObject objPW = (PWObject)m_trnClickedNode.Tag;
                    if (objPW.IsDerivedSite)
                    {
                        Valmebex.DerivedSite.DerivedSiteView.ShowInstance(m_objDataBase, objPW, m_objHost, false);
                    }
                    else if (DataBase.ContainsLoggingFunctions(objPW, m_objHost))
                    {
                        // associate TreeNode with a chnage of state window (not a sms thing)

                        PlugCmd objPlugCmd = new PlugCmd(this, "Phocus.sms", "showsstest", objPW);
                        m_objHost.Execute(objPlugCmd);
                    }
                }
            }
            catch (Exception exception)
            {
                ShowFatalException(exception);
            }
        }

        private void m_tabControl_Selected(object sender, TabControlEventArgs e)
        {
            // The browse toolbar is enabled only while the first tab, the local database tree, is
            // selected.
            m_objToolBar.Enabled = m_tabControl.TabPages[0] == e.TabPage;
        }

        #endregion


        #region menu/toolbar creation

        /// <summary>
        /// Creates the toolbar for text searching in the database structure.
        /// </summary>
        private ToolStrip BuildSearchToolBar()
        {
            // Wires the combo events. This must run only once, which the ToolBars getter ensures
            // by building only while m_objToolBar is null.
            m_objcomboSearch.TextChanged += new EventHandler(comboSearch_TextChanged);
            m_objcomboSearch.KeyPress += new KeyPressEventHandler(comboSearch_KeyPressed);
            m_objcomboSearch.Overflow = ToolStripItemOverflow.Never;

            // Images 8, 9 and 10 of imgBrowseBar supply the search, previous and next icons.
            m_objbtnSearch = new ToolStripButton("", imgBrowseBar.Images[8], 
                new EventHandler(btnSearch_Click), "Search Button");
            m_objbtnSearch.Overflow = ToolStripItemOverflow.Never;
            m_objbtnSearch.ToolTipText = Language.srSearch;

            m_objbtnFindPrevious = new ToolStripButton("", imgBrowseBar.Images[9],
                new EventHandler(btnFindPrevious_Click), "Search Previous Button");
            m_objbtnFindPrevious.Overflow = ToolStripItemOverflow.Never;
            m_objbtnFindPrevious.ToolTipText = Language.srSearchPrevious;

            m_objbtnFindNext = new ToolStripButton("", imgBrowseBar.Images[10],
                new EventHandler(btnFindNext_Click), "Search Next Button");
            m_objbtnFindNext.Overflow = ToolStripItemOverflow.Never;
            m_objbtnFindNext.ToolTipText = Language.srSearchNext;

            ToolStrip toolBarSearch = new PWToolBar();
            toolBarSearch.Items.Add(m_objcomboSearch);
            toolBarSearch.Items.Add(m_objbtnSearch);
            toolBarSearch.Items.Add(m_objbtnFindPrevious);
            toolBarSearch.Items.Add(m_objbtnFindNext);

            toolBarSearch.GripStyle = ToolStripGripStyle.Hidden;
            toolBarSearch.Name = "SearchBar";
            return toolBarSearch;
        }

        private ToolStrip BuildRefreshToolBar()
        {

            // The refresh button only redraws the tree from the current objects, through
            // PopulateDataBaseTreeView.
            m_objbtnRefreshDatabase = new ToolStripButton("",
                                Images.RefreshDatabase,
                                new EventHandler(btnRefreshDatabase_Click),
                                "Refresh Database");
            m_objbtnRefreshDatabase.Overflow = ToolStripItemOverflow.Never;
            m_objbtnRefreshDatabase.ToolTipText = Language.srRefreshDatabase;

            ToolStrip toolBarRefresh = new PWToolBar();

            toolBarRefresh.Items.Add(m_objbtnRefreshDatabase);

            toolBarRefresh.GripStyle = ToolStripGripStyle.Hidden;
            toolBarRefresh.Name = "RefreshDatabaseBar";
            return toolBarRefresh;
        }

        private void btnRefreshDatabase_Click(object sender, EventArgs e)
        {
            PopulateDataBaseTreeView();
        }

        public System.Windows.Forms.ImageList BrowseImages
        {
            get
            {
                // Exposes imgBrowseBar, which supplies the search button icons; replacing it
                // before the toolbars are built changes those icons.
                return imgBrowseBar;
            }
            set
            {
                imgBrowseBar = value;
            }
        }

        public string RootNode
        {
            get
            {
                // Text of the database node. On each build, AddTreeNode copies it onto the
                // database PWObject's Name.
                return m_trnRootNode.Text;
            }
            set
            {
                m_trnRootNode.Text = value;
            }
        }

        private void OnPreUpdateLoggingFunction(object sender, PWObject loggingFunction)
        {
            // Runs on the raising thread without marshalling and touches no tree nodes. It only
            // saves, through RefreshDerivedSite, the derived sites that use this logging function.
            PWObject site = loggingFunction.Parent as PWObject;
            // look out for changes to a logging function  that is used in a derived site
            // then we update the site where it is ass. with.
            if (site.m_ForwardDerivedSites.Count > 0)
            {
                RefreshDerivedSite(site, loggingFunction);
            }
        }

        private void m_objDataBase_OnSetConfigEventHandler(object sender, PWObjectEventArgs e)
        {
            // Re-posts to the UI thread and returns. On the UI thread it refreshes the changed
            // object's tooltip and rebuilds the Views branch.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(
                    new OnPWObjectDelegate(m_objDataBase_OnSetConfigEventHandler), 
                    new object[] { sender, e });
                return;
            }

            m_objBrowseControl.BeginUpdate();
            // FindNode may return null here, which SetToolTipText accepts.
            SetToolTipText(FindNode(e.PWObject)); 
            PopulateViews(m_trnViews);
            m_objBrowseControl.EndUpdate();
        }

        delegate void OnPWObjectDelegate(object Sender, PWObjectEventArgs e);



        #region PlugIn register from disk

        // hideformatdatamenu change from browsecontrol plugin.
        private bool m_bShowFormatDataMenu = true;
        /// <summary>
        /// These two flags take effect only if Exec receives hideformatdatamenu or hideaddsiteicon
        /// before the host reads MenuItems or ToolBars. The toolbar is built once and kept.
        /// </summary>
        private bool m_bShowAddSiteToolButton = true;

        /// <summary>
        /// Public field. The ID reported to the host through IPlugBI.PlugID is BrowseWindow.
        /// </summary>
        public string PlugInID = "BrowseControl";

        private void m_objToolBar_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Set by changeloggingfunctiondetails. When it is not empty, the remove-logging-function
        /// tooltip reads srDelete followed by this text.
        /// </summary>
        string m_strLoggingFunctionDesc = "";


        string PlugIn.IPlugBI.PlugID
        {
            get
            {
                return "BrowseWindow"; 
            }
        }

        string PlugIn.IPlugBI.Name
        {
            get
            {
                return "BrowseWindow (DalleRex Browse Plug-in";
            }
        }
        string PlugIn.IPlugBI.Version
        {
            get
            {
                return "1.00.00";
            }
        }

        IHostBI PlugIn.IPlugBI.Host
        {
            get
            {
                return m_objHost;
            }
            set
            {
                m_objHost = value;
            }
        }
        bool PlugIn.IPlugBI.Exec(PlugCmd a_objCmd)
        {
            bool blRetVal = false;

            // list is null whenever ArgIn is not an ArrayList. Only the cases that read list need
            // one.
            ArrayList list = a_objCmd.ArgIn as ArrayList;

            switch (a_objCmd.Cmd)
            {
                
                case "changesorttype":
                    // Here ArgIn is cast directly to NodeSortType rather than taken from a list.
                    m_eSortType = (DataBase.NodeSortType)a_objCmd.ArgIn;
                    blRetVal = true;
                    break;
                
                case "changesiteicon":
                    // list[0] is scaled to 16x16 and replaces image 3, so every plain site node
                    // changes icon at once. An optional list[1] replaces image 7, the icon
                    // seterrorobject gives to nodes. The bitmap is also kept for the ToolBars
                    // getter.
                    m_imgSite = new Icon(list[0] as Icon, 16, 16).ToBitmap();
                    imgBrowseList.Images[3] = m_imgSite;
                    if (list.Count > 1)
                    {
                        imgBrowseList.Images[7] =
                            new Icon(list[1] as Icon, 16, 16).ToBitmap();
                    }
                    blRetVal = true;
                    break;
                case "seterrorobject":
                    // We don't always change the icon so we need to find out whether anything is 
                    // actually going on.
                    TreeNode treeNode = FindNode(a_objCmd.ArgIn as PWObject);
                    if (treeNode != null)
                    {
                        treeNode.ImageIndex = 7;
                        treeNode.SelectedImageIndex = 7;
                    }
                    blRetVal = true;
                    break;
                case "hideformatdatamenu":
                    m_bShowFormatDataMenu = false;
                    blRetVal = true;
                    break;
                case "changeloggingfunctiondetails":
                    // list holds the description text and a logging-function icon. The icon
                    // replaces image 4 in the tree's list and is kept for the toolbar buttons.
                    m_strLoggingFunctionDesc = list[0] as string;
                    m_imgLoggingFunction = new Icon(list[1] as Icon, 16, 16).ToBitmap();
                    imgBrowseList.Images[4] = m_imgLoggingFunction;
                    blRetVal = true;
                    break;
                case "hideaddsiteicon":
                    m_bShowAddSiteToolButton = false;
                    blRetVal = true;
                    break;
                case "getpwimages":
                    GetImages(ref a_objCmd);
                    blRetVal = true;
                    break;
                case "findpwobject":
                    GetPWObject(ref a_objCmd);
                    blRetVal = true;
                    break;
                case "getselectedpwobject":
                    GetSelectedPWObject(ref a_objCmd);
                    blRetVal = true;
                    break;
                case "getselectedloggeddata":
                    GetSelectedLoggedData(ref a_objCmd);
                    blRetVal = true;
                    break;
                case "postinitall":
                    this.InitialiseDataBase();
                    blRetVal = true;
                    break;

                case "newsiteavailable":
                    // Returns at once with the derived-site description, the same text that
                    // createnewsite compares against.
                    a_objCmd.ArgOut = Language.srDerivedSite;
                    return true;
                case "createnewsite":
                    // When the first argument equals that description, opens the derived-site view
                    // in create mode for the clicked node's object.
                    System.Collections.ArrayList arlArgs = a_objCmd.ArgIn as System.Collections.ArrayList;
                    if (arlArgs != null)
                    {
                        string descr = arlArgs[0].ToString();
                        if (descr.Equals(Language.srDerivedSite))
                        {
                            PWObject pwObj = m_trnClickedNode.Tag as PWObject;
                            // make the derived site
                            Valmebex.DerivedSite.DerivedSiteView.ShowInstance(m_objDataBase, pwObj, m_objHost, true);
                        }
                    }
                    break;
                case "changesiteerroricon":
                    break;
                default:
                    blRetVal = false;
                    break;
            }

            return blRetVal;
        }

        bool PlugIn.IPlugBI.Support(string strAction)
        {
            // Comparison ignores case, so "$Browser" is accepted too.
            return strAction.ToLower() == "$browser";
        }

        void PlugIn.IPlugBI.Init()
        {
            // Asks the host to place this control in its window.
            PlugCmd objPlugCmd = new PlugCmd(this, "Host", "IntegrateControl",
                this);
            m_objHost.Execute(objPlugCmd);

            // GreyButtons sets the toolbar buttons, which exist only after the ToolBars getter has
            // run, so the host must read ToolBars before calling Init.
            GreyButtons(null);

            // The database found here is the one InitialiseDataBase uses later, unless it is null.
            m_objDataBase = m_objHost.GetAppInfo().Database as DataBase;

            // Adds tabs for other database plug-ins, or shows the tree on its own when there are
            // none.
            LoadDatabases();
        }

        void PlugIn.IPlugBI.Term()
        {
            // Removes the build-start, build-finish and view handlers from the database.
            if (m_objDataBase != null)
            {
                //Events - Single events, or things that are to be done once and never
                //         again (such as browse window, register databases etc.
                m_objDataBase.OnBuildDatabaseStartEventHandler -= new BuildDatabaseStartEventHandler(OnBuildDatabaseStart);
                m_objDataBase.OnBuildDatabaseFinishEventHandler -= new BuildDatabaseFinishEventHandler(OnBuildDatabaseFinish);
                m_objDataBase.OnViewUpdateEventHandler -= new ViewMatchUpdateHandler(OnViewUpdateEventHandler);
                m_objDataBase.OnViewNameChanged -= new ViewNameChangedHandler(m_objDataBase_OnViewNameChanged);
                m_objDataBase.OnViewAdded -= new ViewAddedHandler(m_objDataBase_OnViewAdded);
                m_objDataBase.OnViewRemoved -= new ViewRemovedHandler(m_objDataBase_OnViewRemoved);

            }
        }

        IPlugInForm PlugIn.IPlugBI.CreateForm(int iPlugInFormID, object objData)
        {
            IPlugInForm objPlugInForm = null;
            // Unknown form numbers give null.
            switch ((FormID)iPlugInFormID)
            {
                case FormID.FormatDataType:
                    objPlugInForm = new FormatDataTypeForm(this, (LoggingFunction)objData);
                    break;
            }
            return objPlugInForm;
        }

        PWStatusBarPanel[] PlugIn.IPlugBI.StatusBarPanels
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Sort out tool bars and associated image lists.
        /// </summary>
        PWToolBar[] PlugIn.IPlugBI.ToolBars
        {
            get
            {
                // Built once and cached; later reads return the same toolbar in a new array.
                if (m_objToolBar == null)
                {
                    // toolbars
                    System.Windows.Forms.ToolStrip toolBarSearch = BuildSearchToolBar();
                    // The search and refresh buttons are created here, and the items are placed on
                    // the main toolbar below.
                    System.Windows.Forms.ToolStrip toolBarRefresh = BuildRefreshToolBar();

                    // Create and initialise the main browse toolbar.
                    m_objToolBar = new PWToolBar();
                    // Create toolbar buttons.
                    this.tlbrBtnAddGroup = new System.Windows.Forms.ToolStripButton();
                    this.tlbrBtnRemoveGroup = new System.Windows.Forms.ToolStripButton();
                    this.tlbrBtnAddSubGroup = new System.Windows.Forms.ToolStripButton();
                    this.tlbrBtnRemoveSubGroup = new System.Windows.Forms.ToolStripButton();
                    this.tlbrBtnAddSite = new System.Windows.Forms.ToolStripButton();
                    this.tlbrBtnRemoveSite = new System.Windows.Forms.ToolStripButton();
                    this.tlbrBtnRemoveLoggingFunction = new System.Windows.Forms.ToolStripButton();
                    System.Windows.Forms.ImageList objImageList = new ImageList(new System.ComponentModel.Container());
                    // This order fixes the indexes that BrowseButtonClick compares against
                    // m_enuToolBarButton.
                    m_objToolBar.Items.Add(m_objcomboSearch);
                    m_objToolBar.Items.Add(m_objbtnSearch);
                    m_objToolBar.Items.Add(m_objbtnFindPrevious);
                    m_objToolBar.Items.Add(m_objbtnFindNext);
                    m_objToolBar.Items.Add(new ToolStripSeparator());
                    m_objToolBar.Items.Add(m_objbtnRefreshDatabase);
                    m_objToolBar.Items.Add(new ToolStripSeparator());
                    // Both branches add the same items in the same order.
                    if (m_bShowAddSiteToolButton)
                    {
                        m_objToolBar.Items.Add(tlbrBtnAddGroup);
                        m_objToolBar.Items.Add(tlbrBtnRemoveGroup);
                        m_objToolBar.Items.Add(new ToolStripSeparator());
                        m_objToolBar.Items.Add(tlbrBtnAddSubGroup);
                        m_objToolBar.Items.Add(tlbrBtnRemoveSubGroup);
                        m_objToolBar.Items.Add(new ToolStripSeparator());
                        m_objToolBar.Items.Add(tlbrBtnAddSite);
                        m_objToolBar.Items.Add(tlbrBtnRemoveSite);
                        m_objToolBar.Items.Add(new ToolStripSeparator());
                        m_objToolBar.Items.Add(tlbrBtnRemoveLoggingFunction);
                    }
                    else
                    {
                        m_objToolBar.Items.Add(tlbrBtnAddGroup);
                        m_objToolBar.Items.Add(tlbrBtnRemoveGroup);
                        m_objToolBar.Items.Add(new ToolStripSeparator());
                        m_objToolBar.Items.Add(tlbrBtnAddSubGroup);
                        m_objToolBar.Items.Add(tlbrBtnRemoveSubGroup);
                        m_objToolBar.Items.Add(new ToolStripSeparator());
                        m_objToolBar.Items.Add(tlbrBtnAddSite);
                        // Hidden rather than left out, so the positions BrowseButtonClick counts stay.
                        tlbrBtnAddSite.Visible = false;
                        m_objToolBar.Items.Add(tlbrBtnRemoveSite);
                        m_objToolBar.Items.Add(new ToolStripSeparator());
                        m_objToolBar.Items.Add(tlbrBtnRemoveLoggingFunction);
                    }

                    // Button images come from this separate list, not from imgBrowseBar.
                    m_objToolBar.ImageList = objImageList;
                    m_objToolBar.Name = "tlbrBrowse";
                    m_objToolBar.Dock = System.Windows.Forms.DockStyle.Top;
                    m_objToolBar.TabIndex = 0;
                    m_objToolBar.ItemClicked += new ToolStripItemClickedEventHandler(
                                BrowseButtonClick);

                    //
                    // tlbrBtnAddGroup
                    //
                    this.tlbrBtnAddGroup.ImageIndex = 0;
                    this.tlbrBtnAddGroup.ToolTipText = Language.srAddGroup;
                    this.tlbrBtnAddGroup.Overflow = ToolStripItemOverflow.Never;
                    //
                    // tlbrBtnRemoveGroup
                    // 
                    this.tlbrBtnRemoveGroup.ImageIndex = 1;
                    this.tlbrBtnRemoveGroup.ToolTipText = Language.srDeleteGroup;
                    this.tlbrBtnRemoveGroup.Overflow = ToolStripItemOverflow.Never;
                    //
                    // tlbrBtnAddSubGroup
                    // 
                    this.tlbrBtnAddSubGroup.ImageIndex = 2;
                    this.tlbrBtnAddSubGroup.ToolTipText = Language.srAddSubGroup;
                    this.tlbrBtnAddSubGroup.Overflow = ToolStripItemOverflow.Never;
                    // 
                    // tlbrBtnRemoveSubGroup
                    // 
                    this.tlbrBtnRemoveSubGroup.ImageIndex = 3;
                    this.tlbrBtnRemoveSubGroup.ToolTipText = Language.srDeleteSubGroup;
                    this.tlbrBtnRemoveSubGroup.Overflow = ToolStripItemOverflow.Never;
                    // 
                    // tlbrBtnAddSite
                    // 
                    this.tlbrBtnAddSite.ImageIndex = 4;
                    this.tlbrBtnAddSite.ToolTipText = Language.srAddSite;
                    this.tlbrBtnAddSite.Overflow = ToolStripItemOverflow.Never;

                    //
                    // tlbrBtnRemoveSite
                    // 
                    this.tlbrBtnRemoveSite.ImageIndex = 5;
                    this.tlbrBtnRemoveSite.ToolTipText = Language.srDeleteSite;
                    this.tlbrBtnRemoveSite.Overflow = ToolStripItemOverflow.Never;
                    //
                    // tlbrBtnRemoveLoggingFunction
                    //
                    this.tlbrBtnRemoveLoggingFunction.ImageIndex = 7;
                    if (m_strLoggingFunctionDesc.Length > 0)
                    {
                        this.tlbrBtnRemoveLoggingFunction.ToolTipText = Language.srDelete + " " + m_strLoggingFunctionDesc;
                    }
                    else
                    {
                        this.tlbrBtnRemoveLoggingFunction.ToolTipText =
                                        Language.srDeleteLoggingFunction;
                    }
                    this.tlbrBtnRemoveLoggingFunction.Overflow = ToolStripItemOverflow.Never; 
                    //
                    // imgBrowseBar
                    //
					System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BrowseControl));
                    // Loads the button images from this class's resources.
                    objImageList.ImageSize = new System.Drawing.Size(16, 16);
                    objImageList.ImageStream =
                        (System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgBrowseBar.ImageStream"));
                    objImageList.TransparentColor = System.Drawing.Color.Transparent;

                    // Determine whether we need to update the Delete Button icons with a right click icon.
                    // This is done to separate this plug-in from Debug and the PDA.
                    if (m_imgSite != null)
                    {
                        // When a site icon was supplied through changesiteicon, image 4 (add site)
                        // becomes that icon and image 5 (remove site) becomes the icon with the
                        // delete overlay. Images 6 and 7 work the same way for the
                        // logging-function icon. AddDeleteIcon draws onto the stored bitmap
                        // itself.
                        objImageList.Images[4] = m_imgSite;
                        objImageList.Images[5] =
                            AddDeleteIcon(m_imgSite as System.Drawing.Bitmap);
                    }
                    if (m_imgLoggingFunction != null)
                    {
                        objImageList.Images[6] = m_imgLoggingFunction;
                        objImageList.Images[7] =
                            AddDeleteIcon(m_imgLoggingFunction as System.Drawing.Bitmap);
                    }

                    // Don't show an obnoxious tool bar.
                    m_objToolBar.GripStyle = ToolStripGripStyle.Hidden;
                }
                return new PWToolBar[] { m_objToolBar };
            }
        }

        PWMenuItem[] PlugIn.IPlugBI.MenuItems
        {
            get
            {
                // Builds new menu items on every read and stores them in the fields that
                // GreyButtons updates, so GreyButtons acts on the most recent set.
                m_mniDelete = new PWMenuItem(Language.srDelete, Language.srDataBase, this);
                m_mniDelete.Click += new EventHandler(mniDeleteMenuItem_Click);
                m_mniBulkDelete = new PWMenuItem(Language.srBulkDelete,
                    Language.srDataBase, this);
                m_mniBulkDelete.Click += new EventHandler(mniBulkDeleteMenuItem_Click);

                m_mniViews = new PWMenuItem(Language.srViews, Language.srDataBase, this);
                m_mniViews.Click += new EventHandler(m_mniViews_Click);


                m_mniBulkMove = new PWMenuItem(Language.srBulkMove, Language.srDataBase, this);
                m_mniBulkMove.Click += new EventHandler(mniBulkMoveMenuItem_Click);


                m_mniRename = new PWMenuItem(Language.srRename, Language.srDataBase, this);
                m_mniRename.Click += new EventHandler(mniRenameMenuItem_Click);
                mniSeparator = new PWMenuItem("-", Language.srDataBase, this);
                // The separator and the Format Data Type item are included only while
                // hideformatdatamenu has not been received.
                if (m_bShowFormatDataMenu)
                {
                    // This might occasionally need to be hidden.
                    m_mniChangeType = new PWMenuItem(Language.srFormatDataType,
                        Language.srDataBase, this);
                    m_mniChangeType.Click += new EventHandler(m_mniChangeTypeMenuItem_Click);
                }
                if (m_bShowFormatDataMenu)
                {
                    return new PWMenuItem[] { m_mniDelete,  m_mniBulkDelete, 
                        m_mniRename, m_mniBulkMove, m_mniViews, mniSeparator, m_mniChangeType };
                }
                else
                {
                    return new PWMenuItem[] { m_mniDelete, m_mniBulkDelete, 
                        m_mniRename, m_mniBulkMove, m_mniViews};
                }
            }
        }

        PWContextMenuItem[] PlugIn.IPlugBI.ContextMenuItems(string a_strLoggerName, PWObject objPWObject)
        {
            return null;
        }

        PWTabPage[] PlugIn.IPlugBI.PropertyPages
        {
            get
            {
                return null;
            }
        }

        void PlugIn.IPlugBI.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
        {
        }
        #endregion


        #region PlugIn interface not related routines.

        /// <summary>
        /// SPECIFIC : applies to browse control plugin - could be streamlined to all plugins
        /// in framework - could be a different solution really.
        /// </summary>
        private void LoadDatabases()
        {
            // The count is the number of extra database controls found.
            int success = LoadOtherDatabases();

            // if no dynamic db plugins then:
            if (success == 0)
            {
                // This really only needs to occur when we're running the browse window on its own.
                m_tpLocal.Controls.Remove(m_objBrowseControl);
                // With none found, the tree is moved out of its tab page onto this control, sized
                // to fill it, and the tab strip is hidden.
                this.Controls.Add(m_objBrowseControl);
                m_objBrowseControl.Height = this.Height;
                m_objBrowseControl.Width = this.Width;
                m_tabControl.Visible = false;
            }
        }

        /// <summary>
        /// SPECIFIC TO BrowseControl PlugIn.
        /// 
        /// Find and load all the database plugin options
        /// </summary>
        private int LoadOtherDatabases()
        {
            int noControlsFound = 0;
            try
            {
                // Tabs other than the first are removed, so repeated calls do not add duplicate
                // tabs.
                if (m_tabControl.TabCount > 1)
                {
                    TabPage tp = m_tabControl.TabPages[0];
                    m_tabControl.TabPages.Remove(tp);
                    m_tabControl.TabPages.Clear();
                    m_tabControl.TabPages.Add(tp);
                }


                ArrayList plugInReturnValues = new ArrayList();
                // GetPlugInDatabase goes to every plug-in, since the target is empty. Each reply
                // whose ArgOut is an IPlugInDatabase adds its controls.
                PlugCmd objPlugCmd = new PlugCmd(this, "", "GetPlugInDatabase", null);
                if (m_objHost.ExecuteReturn(objPlugCmd, out plugInReturnValues))
                {
                    if (plugInReturnValues.Count > 0)
                    {
                        foreach (object plugInResult in plugInReturnValues)
                        {
                            if (plugInResult is PlugCmd)
                            {
                                IPlugInDatabase dbPlugin = ((PlugCmd)plugInResult).ArgOut as IPlugInDatabase;
                                if (dbPlugin != null)
                                {
                                    noControlsFound += AddDatabase(dbPlugin);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // An error shows a message, and the count found so far is returned.
                MessageBox.Show(ex.Message);
            }
            return noControlsFound;
        }

        private int AddDatabase(IPlugInDatabase iDB)
        {
            int found = 0;
            // Adds one tab per control, named after the plug-in unless the control has text of its
            // own. Each control is anchored on all sides to fill its tab. Returns the number of
            // controls added.
            Control[] controls = iDB.GetDatabases();
            foreach (Control c in controls)
            {
                TabPage tp = new TabPage(iDB.Name);
                m_tabControl.TabPages.Add(tp);

                c.Anchor = AnchorStyles.Top | AnchorStyles.Bottom
                    | AnchorStyles.Left | AnchorStyles.Right;
                c.Location = new Point(0, 0);
                c.Size = new Size(tp.Width, tp.Height);

                tp.Controls.Add(c);
                if (c.Text.Length > 0)
                {
                    tp.Text = c.Text;
                }
                found++;
            }
            return found;
        }

        private void BrowseControl_Resize(object sender, EventArgs e)
        {
        }

        #endregion

        #endregion

        #region misc

        /// <summary>
        /// handler for the name edit operations; works with the browse control.
        /// 
        /// Avoid the rename feature ending the whole world.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditLabel(object sender, NodeLabelEditEventArgs e)
        {
            // Show a wait cursor during this time consuming operation.
            Cursor SaveCursor = Cursor.Current;
            try
            {
                PWObject pwObject = (PWObject)e.Node.Tag;
                // Label is null when the edit ended without a change. Both that case and an empty
                // label cancel the edit.
                if (e.Label != null && e.Label.Length > 0)
                {
                    bool ok = false;
                    string s = e.Label;
                    // IsLegalPWObjectName takes s by reference and may change it. The confirmation
                    // and the rename use the value it leaves.
                    if (DataBase.IsLegalPWObjectName(ref s))
                    {
                        if (
                        MessageBox.Show(string.Format("{0} {1} ({2}) {3} {4}",
                            Language.srWishToRename,
                            pwObject.Name, pwObject.DataObjectTypeDesc,
                            Language.srTo, s), Language.srConfirm, MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning) == DialogResult.Yes)
                        {
							Cursor.Current = Cursors.WaitCursor;
                            // The node text is set from the object's name after the call, so it
                            // shows whatever name the database kept.
                            ok = m_objDataBase.RenamePWObject(pwObject, s);
                            e.Node.Text = pwObject.Name;
                        }
                    }
                    else
                    {
                        // Display an error message to the user, informing them that the label
                        // is of an illegal text format.

                        MessageBox.Show(string.Format(Language.srNameContainsIllegalCharacters,
                                "\\/:*?\"<>|@,!"));
                    }
                    // Cancelling reverts the node text when the rename was refused, declined or
                    // failed.
                    e.CancelEdit = !ok;
                }
                else
                {
                    e.CancelEdit = true;
                }
                // Restores the LabelEdit setting saved by mniRename_Click.
                m_objBrowseControl.LabelEdit = bOldLabelEdit;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, Language.srDalleRex);
            }
            finally
            {
                // Sorting in finally puts the node in order even after an error.
                m_objBrowseControl.Sort();
                Cursor.Current = SaveCursor;
            }
        }

        private void Node_Click(object sender, EventArgs e)
        {
            // Click comes after MouseDown, so m_trnClickedNode already holds the node under the
            // pointer.
            GreyButtons(m_trnClickedNode);
        }

        /// <summary>
        /// NodeMouseOver handler that displays a tooltip, that contains the site/loggingfunction etc.
        /// info.
        /// </summary>
        /// <param name="sender">object that sent the event.</param>
        /// <param name="e">The event information: what node did the mouse hover over.</param>
        private void m_objBrowseControl_NodeMouseHover(object sender, TreeNodeMouseHoverEventArgs e)
        {
            // Tooltips are refreshed on each hover, so changed details show without a rebuild.
            SetToolTipText(e.Node);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowseControl));
            this.m_objContextMenu = new System.Windows.Forms.ContextMenu();
            this.imgBrowseList = new System.Windows.Forms.ImageList(this.components);
            this.imgBrowseBar = new System.Windows.Forms.ImageList(this.components);
            this.m_tpLocal = new System.Windows.Forms.TabPage();
            this.m_objBrowseControl = new System.Windows.Forms.TreeView();
            this.m_tabControl = new System.Windows.Forms.TabControl();
            this.m_tpLocal.SuspendLayout();
            this.m_tabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_objContextMenu
            // 
            this.m_objContextMenu.Popup += new System.EventHandler(this.m_objContextMenu_Popup);
            // 
            // imgBrowseList
            // 
            this.imgBrowseList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imgBrowseList, "imgBrowseList");
            this.imgBrowseList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // imgBrowseBar
            // 
            this.imgBrowseBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgBrowseBar.ImageStream")));
            this.imgBrowseBar.TransparentColor = System.Drawing.Color.Transparent;
            this.imgBrowseBar.Images.SetKeyName(0, "");
            this.imgBrowseBar.Images.SetKeyName(1, "");
            this.imgBrowseBar.Images.SetKeyName(2, "");
            this.imgBrowseBar.Images.SetKeyName(3, "");
            this.imgBrowseBar.Images.SetKeyName(4, "");
            this.imgBrowseBar.Images.SetKeyName(5, "");
            this.imgBrowseBar.Images.SetKeyName(6, "");
            this.imgBrowseBar.Images.SetKeyName(7, "");
            this.imgBrowseBar.Images.SetKeyName(8, "");
            this.imgBrowseBar.Images.SetKeyName(9, "");
            this.imgBrowseBar.Images.SetKeyName(10, "");
            this.imgBrowseBar.Images.SetKeyName(11, "");
            // 
            // m_tpLocal
            // 
            this.m_tpLocal.Controls.Add(this.m_objBrowseControl);
            resources.ApplyResources(this.m_tpLocal, "m_tpLocal");
            this.m_tpLocal.Name = "m_tpLocal";
            this.m_tpLocal.UseVisualStyleBackColor = true;
            // 
            // m_objBrowseControl
            // 
            this.m_objBrowseControl.AccessibleRole = System.Windows.Forms.AccessibleRole.ScrollBar;
            this.m_objBrowseControl.AllowDrop = true;
            resources.ApplyResources(this.m_objBrowseControl, "m_objBrowseControl");
            this.m_objBrowseControl.ContextMenu = this.m_objContextMenu;
            this.m_objBrowseControl.HideSelection = false;
            this.m_objBrowseControl.HotTracking = true;
            this.m_objBrowseControl.ImageList = this.imgBrowseList;
            this.m_objBrowseControl.ItemHeight = 16;
            this.m_objBrowseControl.Name = "m_objBrowseControl";
            this.m_objBrowseControl.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.m_objBrowseControl_BeforeLabelEdit);
            this.m_objBrowseControl.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.EditLabel);
            this.m_objBrowseControl.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.m_objBrowseControl_AfterCollapse);
            this.m_objBrowseControl.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.m_objBrowseControl_AfterExpand);
            this.m_objBrowseControl.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.trvBrowse_ItemDrag);
            this.m_objBrowseControl.NodeMouseHover += new System.Windows.Forms.TreeNodeMouseHoverEventHandler(this.m_objBrowseControl_NodeMouseHover);
            this.m_objBrowseControl.Click += new System.EventHandler(this.Node_Click);
            this.m_objBrowseControl.DragDrop += new System.Windows.Forms.DragEventHandler(this.trvBrowse_DragDrop);
            this.m_objBrowseControl.DragEnter += new System.Windows.Forms.DragEventHandler(this.trvBrowse_DragEnter);
            this.m_objBrowseControl.DragOver += new System.Windows.Forms.DragEventHandler(this.m_objBrowseControl_DragOver);
            this.m_objBrowseControl.DoubleClick += new System.EventHandler(this.trvBrowse_DoubleClick);
            this.m_objBrowseControl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.trvBrowse_KeyUp);
            this.m_objBrowseControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trvBrowse_MouseDown);
            // 
            // m_tabControl
            // 
            resources.ApplyResources(this.m_tabControl, "m_tabControl");
            this.m_tabControl.Controls.Add(this.m_tpLocal);
            this.m_tabControl.Name = "m_tabControl";
            this.m_tabControl.SelectedIndex = 0;
            this.m_tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.m_tabControl_Selected);
            // 
            // BrowseControl
            // 
            this.AllowDrop = true;
            this.Controls.Add(this.m_tabControl);
            this.Name = "BrowseControl";
            resources.ApplyResources(this, "$this");
            this.Resize += new System.EventHandler(this.BrowseControl_Resize);
            this.m_tpLocal.ResumeLayout(false);
            this.m_tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
