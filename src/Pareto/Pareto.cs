using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using Search;

namespace Pareto {
    /// <summary>A class that holds pareto efficient solution
    /// </summary>
    public class Front : BaseFront<Solution> {
        private IBicriteriaProblem problem;

        /// <summary>Builds a Front.
        /// </summary>
        public Front(IBicriteriaProblem pb)
            : this(pb, 1, 0) {
        }
		
		public Front(IBicriteriaProblem pb, IEnumerable<Solution> pts)
			: base(pts) {
			problem = pb;
			// The last point has no segment after it, so it starts marked as done.
			Last.Value.Supported = true;
		}

		public Front(IBicriteriaProblem pb, double weightMin, double weightMax) {
            problem = pb;

            // First solution
            AddFirst(problem.ComputeWeightedCost(weightMin));
            AddLast(problem.ComputeWeightedCost(weightMax));

            // There may be only one solution
            if (First.Value.Equals(Last.Value))
                RemoveLast();
            Last.Value.Supported = true;
        }

        /// <summary>Construit un front en retirant la solution optimale correspondant a un clause u.
        /// </summary>
        public Front(Front front, Clause u) {
            // A null clone stands for no solution under u. Its single sentinel point sends
            // IsDominatedBy down the Count <= 1 path, so the null problem is never asked for a
            // weighted cost there.
            problem = front.problem.Clone(u);
            if (problem == null)
                AddFirst(new Solution(new Point(int.MaxValue, int.MaxValue)));
            else {
                AddFirst(problem.ComputeWeightedCost(1));
                AddLast(problem.ComputeWeightedCost(0));

                // There may be only one solution
                if (First.Value.Equals(Last.Value))
                    RemoveLast();
            }
        }

        /// <summary>Construit un front de pareto via une copie.
        /// </summary>
        public Front(Front f)
            : base(f) {
            problem = f.problem;
        }

        /// <summary>Cette methode calcule une solution (estimation arrondie) entre les 2 solutions POINTED PAR current.
        /// </summary>
		/// <returns>True if the newly computed solution is above the nadir point</returns>
		private bool RefineSupport(LinkedListNode<Solution> current, Point nadir) {
			Debug.Assert(current.List == this);
            double weight = GetFrontWeight(current);

            Solution u = problem.ComputeWeightedCost(weight);
            // Cross product of (next - current) and (u - current). A negative value means u lies
            // strictly below the line through the two points. Example: current (2,10), next (6,4),
            // u (4,5) give 4*(-5) - (-6)*2 = -8.
            long cost = (current.Next.Value.v1 - current.Value.v1) * (u.v2 - current.Value.v2) - (current.Next.Value.v2 - current.Value.v2) * (u.v1 - current.Value.v1);

            if (cost < 0) {
                AddAfter(current, u);
				// d is the weighted gap from u to the nadir. The small tolerance absorbs rounding
				// of the double weight.
				double d = (nadir.v1 - u.v1) * weight + (nadir.v2 - u.v2) * (1 - weight);
				return d > -1e-4;
            } else {
                // No point was found below the segment, so it is marked and never refined again.
                current.Value.Supported = true;
				return false;
            }
        }

		/// <summary>
		/// Same test as the overload above, without the nadir check.
		/// </summary>
		private bool RefineSupport(LinkedListNode<Solution> current) {
			Debug.Assert(current.List == this);
			double weight = GetFrontWeight(current);

			Solution u = problem.ComputeWeightedCost(weight);
			long cost = (current.Next.Value.v1 - current.Value.v1) * (u.v2 - current.Value.v2) - (current.Next.Value.v2 - current.Value.v2) * (u.v1 - current.Value.v1);

			if (cost < 0) {
				AddAfter(current, u);
				return true;
			} else {
				current.Value.Supported = true;
				return false;
			}
		}


		public bool RefineSupported() {
			bool refined = false;
			// After a successful refinement, current jumps onto the new point, so the segment
			// after it waits for the next pass. Callers repeat until a pass returns false.
			for (LinkedListNode<Solution> current = First; current.Next != null; current = current.Next)
				if (!current.Value.Supported) {
					if (RefineSupport(current)) {
						refined = true;
						current = current.Next;
					}
				}
			return refined;
		}

		/// <summary>
		/// Since v2 strictly falls along the front, the last point with v1 &lt;= p.v1 has the
		/// lowest v2 of all points that can dominate p.
		/// </summary>
		internal bool Dominates(Point p) {
			// Also covers a one-point front, where First.Next is null.
			if (Last.Value.v1 <= p.v1)
				return Last.Value.v2 <= p.v2;

			LinkedListNode<Solution> l = First;
			LinkedListNode<Solution> n = First.Next;
			while (n.Value.v1 <= p.v1) {
				l = n;
				n = n.Next;
				if (l.Value.v2 <= p.v2)
					return true;
				Debug.Assert(n != null);
			}
			return l.Value.v2 <= p.v2;
		}

        /// <summary>Cette routine teste si le front est domine par un autre.
		/// Ce front est construit par l'algo. Pour interrompre l'algo des que possible,
		/// on le recoit en parametre.
        /// </summary>
		internal bool IsDominatedBy(BestFront front) {
			// An empty Nadir means the best front cannot be improved, so every subfront counts as
			// dominated.
			if (front.Nadir.Count == 0)
				return true;

			LinkedListNode<Solution> current = First;
			LinkedListNode<Point> nadir = front.Nadir.First;
			// Nadir points left of the lowest v1 of this front cannot be reached by it.
			while ((nadir != null) && (nadir.Value.v1 < current.Value.v1))
				nadir = nadir.Next;

			// One point only
			if (Count <= 1) {
				// Every front.Add in this method is followed by a return, because Add replaces
				// front.Nadir and the node being walked belongs to the old list.
				if ((nadir != null) && (current.Value <= nadir.Value))
					front.Add(current.Value);
				return true;
			}

			while (nadir != null) {
				while (current.Next.Value.v1 <= nadir.Value.v1) {
					// Take the next segment
					current = current.Next;

					// No more segment, the last segment is touched
					// The first segment is always ahead of the nadir point
					if (current.Next == null) {
						if (current.Value.v2 <= nadir.Value.v2) {
							front.Add(current.Value);
							return false;
						}
						return true;
					}
				}

				// current.Next.Value.v1 > nadir.v1
				// current.Value.v1 <= nadir.v1
				Debug.Assert(current.Value.v1 <= nadir.Value.v1);
				Debug.Assert(nadir.Value.v1 < current.Next.Value.v1);

				// case 2
				if (nadir.Value.v2 <= current.Next.Value.v2) {
					// The segment does not dominate this nadir point
					nadir = nadir.Next;
					continue;
				}

				// The segment dominates this nadir point 

				// case 1
				long k = (current.Next.Value.v1 - current.Value.v1) * (nadir.Value.v2 - current.Value.v2) - (current.Next.Value.v2 - current.Value.v2) * (nadir.Value.v1 - current.Value.v1);
				// Uses the sign rule of RefineSupport: k >= 0 means the nadir lies on or above the
				// line through the segment.
				if (k >= 0) {
					if (current.Value <= nadir.Value)
						front.Add(current.Value);
					return false;
				}

				// A cheat has been done and the support of 'current' has not been checked.
				// The support of 'current' has to be checked before adding the new
				// nadir point (otherwise the cheat is undone).
				// The new solution can be added only if it is above the nadir point
				if (!current.Value.Supported) {
					// Refine support (find missing opt solution)
					if (RefineSupport(current, nadir.Value))
						continue;
				}

				// The nadir points helps compute the back region
				// "front.Add(*nadir);" is not needed
				nadir = nadir.Next;
			}

			return true;
		}

		/// <summary>Cette routine retire les aretes donnees du graphe associe au probleme.
		/// </summary>
		internal void RemoveEdges(Clause edgesToRemove) {
			// Every solution must carry a Clause.
			foreach (Solution s in this) {
				s.Clause.RemoveVariables(edgesToRemove);
			}
		}

		Form form;
		/// <summary>
		/// Non-modal and created once. RunForm instead blocks in a message loop until the window
		/// closes, then clears form so that a later call builds a new one.
		/// </summary>
		public void ShowForm() {
			if (form == null) {
				form = new Form(this);
				form.Show();
			}
		}

		internal void RunForm() {
			if (form == null) {
				form = new Form(this);
			}
			System.Windows.Forms.Application.Run(form);
			form = null;
		}

		internal void Refresh() {
			// Lets BestFront.Add repaint only when a window exists.
			if (form != null)
				form.Refresh();
		}

        public IBicriteriaProblem Problem {
            get { return problem; }
        }
        public class Form : System.Windows.Forms.Form {
			System.Windows.Forms.Panel panel;
			System.Windows.Forms.StatusBar status;
			System.Windows.Forms.StatusBarPanel statusPanel1;
			System.Windows.Forms.StatusBarPanel statusPanel2;

            Front front;
            DateTime startTime;

            public Form(Front f) {
                this.front = f;
                startTime = DateTime.Now;
                InitializeComponent();
            }

			private void InitializeComponent() {
				panel = new System.Windows.Forms.Panel();
				panel.SuspendLayout();
				SuspendLayout();

				status = new System.Windows.Forms.StatusBar();
				statusPanel1 = new System.Windows.Forms.StatusBarPanel();
				statusPanel2 = new System.Windows.Forms.StatusBarPanel();

				// 
				// status
				// 
				status.Dock = System.Windows.Forms.DockStyle.Bottom;
				status.Name = "StatusBar";
				status.TabIndex = 0;
				statusPanel1.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Sunken;
				statusPanel2.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Sunken;
				statusPanel1.Text = "Ready...";
				statusPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
				statusPanel2.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
				statusPanel1.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				statusPanel2.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
				status.ShowPanels = true;
				status.Panels.Add(statusPanel1);
				status.Panels.Add(statusPanel2);
				status.SizingGrip = false;
				// 
				// FrontForm
				// 
				ClientSize = new System.Drawing.Size(500, 520);
				Name = "FrontForm";
				Text = "Pareto Front";
				ResizeRedraw = true;
				this.TopMost = true;
				this.Capture = false;
				this.Cursor = System.Windows.Forms.Cursors.Cross;
				this.Enabled = false;
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;

				// 
				// panel
				// 
				panel.BackColor = System.Drawing.Color.White;
				panel.Dock = System.Windows.Forms.DockStyle.Top;
				panel.Name = "main panel";
				panel.Height = this.ClientSize.Height - status.Height;
				panel.Paint += new System.Windows.Forms.PaintEventHandler(panel_Paint);
				Controls.AddRange(new System.Windows.Forms.Control[] {
				status,
				panel});
				panel.ResumeLayout(false);
				ResumeLayout(false);
			}

			private void panel_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
				System.Drawing.Graphics gfx = e.Graphics;
				System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Black, 1f);

				int borderY = 10;
				int sizeY = panel.Height - 2 * borderY;
				int borderX = 10;
				int sizeX = panel.Width - 2 * borderX;
				float width = front.Optimum2.v1 - front.Optimum1.v1;
				float height = front.Optimum1.v2 - front.Optimum2.v2;

				Solution previous = new Solution(new Point(-1, -1));
				double maxGap = 0;
				foreach (Solution s in front) {
					pen.Color = (s.Supported) ? System.Drawing.Color.Red : System.Drawing.Color.Black;
					long x = s.v1 - front.Optimum1.v1;
					long y = front.Optimum1.v2 - s.v2;
					// v1 runs left to right and v2 falls top to bottom: Optimum1 lands at
					// (borderX, borderY) and Optimum2 at (borderX + sizeX, borderY + sizeY). The
					// -1 centres the 2x2 circle.
					gfx.DrawEllipse(pen, borderX + x * (sizeX / width) - 1, borderY + y * (sizeY / height) - 1, 2, 2);

					// previous starts at (-1,-1), so the first point is skipped.
					if (previous.v1 > 0) {
						maxGap = Math.Max(maxGap, (double)s.v1 / (double)previous.v1 - 1);
						maxGap = Math.Max(maxGap, (double)previous.v2 / (double)s.v2 - 1);
					}

					previous.v1 = s.v1;
					previous.v2 = s.v2;
				}

				statusPanel1.Text = front.Count.ToString() + " solutions";
				statusPanel2.Text = (DateTime.Now - startTime).ToString();
			}
        }
    }

	public abstract class Neighborhood {
		public Neighborhood() {
		}

		public class MissingSolutionException : System.Exception {
			public MissingSolutionException()
				: base() { }
		}

		public abstract BaseFront<Solution> ComputeNeighborhoodOf(Solution s);

		public int NumberOfIterations {
			// Non-virtual, so the local search loop ends only when a round finds nothing new.
			get { return Int32.MaxValue; }
		}
	}

	public class Oracle : Search.Oracle {
		protected IBicriteriaProblem problem;
		protected BestFront front;

		public Oracle(IBicriteriaProblem pb) {
			problem = pb;
			Front f = new Front(pb);
			Front all;
			if (f.Count > 1) {
				while (f.RefineSupported())
					;
				// all is taken before local search and shares its Solution objects with f, so the
				// flag reset below changes them too.
				all = new Front(f);

				if (pb.Neighborhood != null) {
					f.Refresh();

					DateTime n0 = DateTime.Now;
					foreach (Solution s in f)
						s.Supported = false;
					for (int i = 0; i < pb.Neighborhood.NumberOfIterations; i++) {
						BaseFront<Solution> partialF = new BaseFront<Solution>();
						foreach (Solution s in f) {
							if (s.Supported)
								continue;
							partialF.MergeWith(pb.Neighborhood.ComputeNeighborhoodOf(s));
							s.Supported = true;
						}

						if (partialF.Count == 0)
							break;

						f.MergeWith(partialF);
						f.Refresh();
					}

					if (pb.Verbose) { 
						// A tick is 100 ns, so dividing by 1e7 gives seconds: 25,000,000 ticks
						// print 2.5.
						Console.Write(pb.BatchMode ? "{0} " : "LS time =  {0} s\n", (DateTime.Now.Ticks - n0.Ticks)/1e7);
						Console.Write(pb.BatchMode ? "{0} " : "{0} solutions after LS\n", f.Count); 
					}
				}
			}
			else
				all = new Front(f);

			// All receives the front after local search, and Supported receives the copy taken
			// before it.
			front = new BestFront(f, all);
			Debug.Assert(front.Ok);
		}

		override public bool isDominated(Clause u) {
			++_nbCalls;

            Front front;
            // Exact type test, so a subclass of PartialFront takes the other branch.
            if (u.GetType() == (typeof(PartialFront)))
                front = ((PartialFront)u).Front;
            else
                front = new Front(this.front.All, u);
            bool dominated = front.IsDominatedBy(this.front);
            Debug.Assert(this.front.Ok);
            return dominated;
		}

		override public int NumberOfVariables {
			get { return problem.NumberOfVariables; }
		}

		public BestFront Front {
			get { return front; }
		}
		/// <summary>Cette routine teste si la variable j peut etre deinstanciee sans que la solution associee ne soit
		/// dominee par une solution chargee de reference.
		/// </summary>
		override public void TryToDeinstantiate(ref Clause S, int j) {
			Clause.BoolVar backup = S[j];
			S.deinstantiate(j);
			Front f = new Front(front.All, S);

			// Constructing the nadir point.
			Point nadir = new Point(f.Optimum1.v1, f.Optimum2.v2);

			// With two or more points, this nadir has First's v1 and Last's v2, which no point of
			// the front reaches. The variable therefore stays free only when the restricted front
			// is a single point.
			if (!f.Dominates(nadir))
				S[j] = backup;
		}
	}
}
