/*
 * Exercises an undo framework and several helper types through their public members. Tracked
 * lists, wrapped values and contours record edits into a CommandHistory or a CompositeStateChange,
 * but only between StartTransaction and EndTransaction. Undo/Redo or Revert/Update then replay
 * those edits, so the order of steps within each fact matters. Each fact builds its own objects
 * and shares no state with the others. Later facts check progress written from parallel work,
 * inclusive uint ranges, graph and tree helpers, and visibility layers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalvoTia;
using FenreLor;
using Xunit;

namespace Tests
{
    public class UndoTests
    {
        /// <summary>
        /// Plain target for the named-property change, which reads and writes Width by its name, so
        /// the property must keep that name and a public setter.
        /// </summary>
        public class Panel
        {
            public double Width { get; set; }
        }

        [Fact]
        public void TrackedListEditsUndoAndRedo()
        {
            // Each StartTransaction/EndTransaction pair on the list becomes one step in this
            // history, as Count being 2 after two pairs shows.
            var history = new CommandHistory();
            var list = new StateTrackingList<string>(history);
            list.StartTransaction();
            list.Add("a");
            list.Add("b");
            list.Insert(0, "z");
            list.EndTransaction();
            // Add appends and Insert(0) puts z ahead of both, giving z, a, b.
            Assert.Equal(new[] { "z", "a", "b" }, list.ToArray());

            list.StartTransaction();
            // Removing index 1 from z, a, b leaves z, b; ModifyItem then turns index 0 into y and
            // the indexer turns index 1 into c, ending at y, c.
            list.RemoveAt(1);
            list.ModifyItem(0, "y");
            list[1] = "c";
            list.EndTransaction();
            Assert.Equal(new[] { "y", "c" }, list.ToArray());
            // Six edits spread over two transactions still count as only two history entries.
            Assert.Equal(2, history.Count);

            // Undo rolls back the whole last step at once, not only its last edit, so all three
            // edits go back to z, a, b.
            Assert.True(history.Undo());
            Assert.Equal(new[] { "z", "a", "b" }, list.ToArray());
            Assert.True(history.Redo());
            Assert.Equal(new[] { "y", "c" }, list.ToArray());

            list.StartTransaction();
            // Clear is recorded like any other edit, so undoing it brings back both items.
            list.Clear();
            list.EndTransaction();
            Assert.Equal(0, list.Count);
            history.Undo();
            Assert.Equal(new[] { "y", "c" }, list.ToArray());

            // Setting item 0 to the value it already holds leaves the history count unchanged.
            int steps = history.Count;
            list.StartTransaction();
            list.ModifyItem(0, "y");
            list.EndTransaction();
            Assert.Equal(steps, history.Count);
            // A list built with a history rejects edits when no transaction is open.
            Assert.Throws<InvalidOperationException>(() => list.Add("outside"));
        }

        [Fact]
        public void WrappedValueUndoAndRedo()
        {
            // Wraps an int starting at 1; its changes go into the composite handed to
            // StartTransaction.
            var value = new SimpleStateChangeOriginator<int>(1);
            var changes = new CompositeStateChange();
            value.StartTransaction(changes);
            Assert.True(value.InTransaction());
            value.BoxedValue = 2;
            // The two assignments merge into one change from 1 to 3, which is why Count is 1 and
            // Revert lands on 1, not 2.
            value.BoxedValue = 3;
            value.EndTransaction();
            Assert.Equal(1, changes.Count);
            Assert.True(changes.Revert());
            // The cast reads the wrapped value, the same as BoxedValue.
            Assert.Equal(1, (int)value);
            Assert.True(changes.Update());
            Assert.Equal(3, value.BoxedValue);

            var unchanged = new CompositeStateChange();
            value.StartTransaction(unchanged);
            // Assigning the value already held records nothing, and CancelNullTransactions then
            // closes the empty transaction.
            value.BoxedValue = 3;
            value.CancelNullTransactions();
            Assert.False(value.InTransaction());
        }

        [Fact]
        public void NamedPropertyChangesMergeAndGroup()
        {
            var panel = new Panel { Width = 1 };
            // Built without a history, so its edits only go into the composite passed to
            // StartTransaction.
            var list = new StateTrackingList<int>();
            var step = new CompositeStateChange();
            list.StartTransaction(step);
            list.Add(7);
            // Property changes can share a composite with the list's edits; the two Width changes
            // on the same target and name merge into one from 1.0 to 5.0, leaving two entries: the
            // add and the Width change.
            step.Add(new SimpleNamedPropertyStateChange { target = panel, name = "Width", beforeState = 1.0, afterState = 2.0 });
            step.Add(new SimpleNamedPropertyStateChange { target = panel, name = "Width", beforeState = 2.0, afterState = 5.0 });
            list.EndTransaction();
            // Brings the panel to the after value of the merged change, so Revert and Update move
            // it between 1.0 and 5.0.
            panel.Width = 5;
            Assert.Equal(2, step.Count);
            Assert.True(step.Revert());
            Assert.Equal(1.0, panel.Width);
            Assert.Equal(0, list.Count);
            Assert.True(step.Update());
            Assert.Equal(5.0, panel.Width);
            Assert.Equal(new[] { 7 }, list.ToArray());
            // Changes to different target objects never combine, even when the property name
            // matches.
            Assert.False(new SimpleNamedPropertyStateChange { target = panel, name = "Width" }.Combine(new SimpleNamedPropertyStateChange { target = new Panel(), name = "Width" }));
        }

        [Fact]
        public void ProgressFromParallelWork()
        {
            var progress = new MultiPercentDone();
            // A thousand concurrent writes to Percent must not fail, and a final write of 1.0 is
            // read back.
            Parallel.For(0, 1000, i => progress.Percent = i / 1000.0);
            progress.Percent = 1.0;
            Assert.Equal(1.0, progress.Percent);
        }

        [Fact]
        public void InclusiveRanges()
        {
            // Both ends are inclusive, so 2 to 5 holds four values.
            var range = new Range(2, 5);
            Assert.Equal(new uint[] { 2, 3, 4, 5 }, range.ToArray());
            var reverse = new List<uint>();
            var e = range.GetReverseEnumerator();
            while (e.MoveNext())
                reverse.Add((uint)e.Current);
            Assert.Equal(new uint[] { 5, 4, 3, 2 }, reverse);
            Assert.True(range.Contains(5));
            Assert.False(range.Contains(6));
            // T gives a value's fraction of the span: (3 - 2) / (5 - 2) is one third.
            Assert.Equal(1 / 3.0, range.T(3), 9);
            Assert.Equal(4u, range.Count);
            // Setting Count keeps the first value and moves last, here to 2 + 2 - 1 = 3.
            range.Count = 2;
            Assert.Equal(3u, range.last);
            // A range whose two ends are equal holds that single value.
            Assert.Equal(new uint[] { 7 }, new Range(7, 7).ToArray());
        }

        [Fact]
        public void GraphsAndTrees()
        {
            var graph = new Graph<string>();
            graph.AddNode("a");
            graph.AddNode("b");
            graph.AddNode("c");
            // The undirected edge puts a neighbour on both nodes, the directed one only on b, so b
            // lists a then c, with Costs kept parallel to Neighbors.
            graph.AddUndirectedEdge("a", "b", 2.5);
            graph.AddDirectedEdge("b", "c", 1);
            var b = (GraphNode<string>)graph.Nodes.FindByValue("b");
            Assert.Equal(new[] { "a", "c" }, b.Neighbors.Select(n => n.Value));
            Assert.Equal(new[] { 2.5, 1 }, b.Costs);
            // Removing the undirected edge also drops it from b's side, leaving only c.
            Assert.True(graph.RemoveUndirectedEdge("a", "b"));
            Assert.Equal(new[] { "c" }, b.Neighbors.Select(n => n.Value));
            // Removing a node also removes edges that point at it from the other nodes' neighbour
            // lists.
            Assert.True(graph.Remove("c"));
            Assert.Empty(b.Neighbors);
            Assert.False(graph.Contains("c"));
            Assert.Equal(2, graph.Count);

            var root = new TreeNode<string>("root");
            // AddChild returns the new node, so deeper levels are built from it.
            var child = root.AddChild("child");
            child.AddChild("leaf");
            Assert.Same(child, root.GetNode("child"));
            var seen = new List<string>();
            // The cast picks the overload whose visitor gets node data; the root is visited before
            // its descendants, and Traverse returns true when every visit returns true.
            Assert.True(root.Traverse((TreeVisitor<string>)(data => { seen.Add(data); return true; })));
            Assert.Equal(new[] { "root", "child", "leaf" }, seen);
            // The node visitor returns false at child, so Traverse returns false.
            Assert.False(root.Traverse((TreeNodeVisitor<string>)(node => node.Data != "child")));
            // A node built without data can still hold children, and FindNode finds them.
            var tree = new TreeNode<string>();
            tree.AddChild("child");
            Assert.Equal("child", tree.FindNode("child").Data);
        }

        /// <summary>
        /// Minimal geometry that counts Render calls; its geometric members either forward to a
        /// fixed unit line along x or return fixed values.
        /// </summary>
        class Drawable : ValtaVel.IRenderableBasicGeometry
        {
            public int Renders;
            PririRen.BasicLine line = new PririRen.BasicLine(new GarviZo.BasicPoint(0, 0), new GarviZo.BasicPoint(1, 0));
            public bool Render(ValtaVel.IGeometryRenderer renderer) { Renders++; return true; }
            public void Tessellate(PririRen.BasicTesselation target) { }
            public PririRen.IBasicGeometry GetOffset(double dist, ref GarviZo.BasicVector zView) { return line.GetOffset(dist, ref zView); }
            public void AddToBounds(PririRen.BoundingBox b) { }
            public void Transform(ref GarviZo.BasicMatrix m) { }
            public void Reverse() { }
            public PririRen.IBasicGeometry Clone() { return this; }
            public GarviZo.BasicPoint ParametricPoint(GarviZo.Unit.TParameter t) { return line.ParametricPoint(t); }
            public GarviZo.BasicVector ParametricVector(GarviZo.Unit.TParameter t) { return line.ParametricVector(t); }
            public GarviZo.Unit.TParameter GetParameter(ref GarviZo.BasicPoint p, bool clamped) { return 0.0; }
            public GarviZo.BasicPoint StartPoint { get { return line.start; } }
            public GarviZo.BasicPoint EndPoint { get { return line.end; } }
            public GarviZo.BasicVector StartVector { get { return line.StartVector; } }
            public GarviZo.BasicVector EndVector { get { return line.EndVector; } }
            public double Length { get { return 1; } set { } }
            public bool Valid { get { return true; } }
            public List<PririRen.IBasicGeometry> Break(List<GarviZo.Unit.TParameter> t) { return null; }
            public List<PririRen.IBasicGeometry> Break(List<GarviZo.BasicPoint> p) { return null; }
            public void GetInfo(ref Dictionary<string, object> info) { }
        }

        [Fact]
        public void LayersGroupDrawablesAndTrackVisibility()
        {
            var outlines = new SimpleVisibilityLayer("outlines", "slab outlines");
            var notes = new SimpleVisibilityLayer("notes");
            var drawable = new Drawable();
            // Adding a drawable raises the layer's ContentCount.
            outlines.Add(drawable);
            Assert.Equal(1, outlines.ContentCount);
            int changes = 0;
            outlines.OnVisibleChanged += (s, e) => changes++;
            outlines.Render(null);
            outlines.Visible = false;
            outlines.Visible = false;
            // A hidden layer does not render its content, so Renders stays at 1, and setting
            // Visible to the same value twice raises OnVisibleChanged only once.
            outlines.Render(null);
            Assert.Equal((1, 1), (drawable.Renders, changes));

            var manager = new LayerManager();
            manager.AddLayer(outlines);
            // The second argument ties notes' visibility to outlines': notes reads as hidden while
            // outlines is off.
            manager.AddLayer(notes, outlines);
            Assert.Same(notes, manager.FindLayer("notes"));
            Assert.Null(manager.FindLayer("missing"));
            Assert.False(manager.IsVisible("notes"));
            outlines.Visible = true;
            Assert.True(manager.IsVisible("notes"));
            notes.Visible = false;
            Assert.False(manager.IsVisible("notes"));
            Assert.True(manager.IsVisible("outlines"));
            // Names with no layer count as visible, as they do for DefaultVisibilityManager.
            Assert.True(manager.IsVisible("unknown"));
            Assert.True(new DefaultVisibilityManager().IsVisible("anything"));
            Assert.True(notes.CompareTo(outlines) < 0);
        }

        [Fact]
        public void ContourTransformationMergesIntoOneStep()
        {
            // An empty geometry array is enough to make a contour whose Transformation is tracked.
            var contour = new Contour("c", new PririRen.IBasicGeometry[0]);
            GarviZo.BasicMatrix start = contour.Transformation, first = new GarviZo.BasicMatrix(), last = new GarviZo.BasicMatrix();
            var step = new CompositeStateChange();
            contour.StartTransaction(step);
            contour.Transformation = first;
            // The two assignments merge into one change from the starting matrix to last, so Count
            // is 1 and Revert restores the very same start instance.
            contour.Transformation = last;
            contour.EndTransaction();
            Assert.Equal(1, step.Count);
            // The step's text starts with the value type's name and the contour's name.
            Assert.StartsWith("BasicMatrix Change:Contour: c", step.ToString());
            Assert.True(step.Revert());
            Assert.Same(start, contour.Transformation);
            Assert.True(step.Update());
            Assert.Same(last, contour.Transformation);
        }
    }
}
