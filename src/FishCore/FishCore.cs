/*
 * Models a timed scene of fish swimming along 2D curves, and turns control points into sampled
 * paths. A FishGroup2D holds FishPath2D entries. Each path keeps control points, a curve type and
 * timing settings, and SetPath fills its path list by passing the control points to one of the
 * Curve implementations. Each curve's GetCurve samples smooth points, mostly by calling its own
 * Interp with a parameter running from 0 up to just under 1. Timing values are cached in fields,
 * so a path's absoluteTime and absoluteEndTime must be computed from an FPS value before a group
 * reads them for its own end time.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace FishCore{
	[System.Serializable]
	public class FishGroup2D{
		public string name="";
		public float delayTime=0.0f;
		public int loopCount=1;
		public float loopIntervalTime=0.0f;

		/// <summary>
		/// Latest absoluteEndTime among the group's paths, cached by SetGroupAbsoluteEndTime; it
		/// stays 0 until that runs.
		/// </summary>
		public float absoluteEndTime=0.0f;
		
		public List<FishPath2D> fishPaths=new List<FishPath2D>();
		public FishGroup2D(){
			name="FishTide";
			delayTime=0.0f;
			loopCount=1;
			loopIntervalTime=0.0f;
		}
		public FishGroup2D(string name,float delayTime,int loopCount,float loopIntervalTime){
			this.name=name;
			this.delayTime=delayTime;
			this.loopCount=loopCount;
			this.loopIntervalTime=loopIntervalTime;
		}
		/// <summary>
		/// Rebuilds every path's sampled points from its control points; call it before reading any
		/// path list.
		/// </summary>
		public void SetAllFishPath(){
			foreach(var path in fishPaths){
				path.SetPath();
			}
		}
		/// <summary>
		/// Takes the largest cached absoluteEndTime of the paths, so each path's
		/// GetPathAbsoluteEndTime must run first or its 0 default is used; an empty group gives 0.
		/// </summary>
		public void SetGroupAbsoluteEndTime(int FPS){
			var max=0.0f;
			foreach(var path in fishPaths){
				if(max<path.absoluteEndTime){
					max=path.absoluteEndTime;
				}
			}
			absoluteEndTime=max;
		}
		public float GetGroupAbsoluteEndTime(int FPS){
			SetGroupAbsoluteEndTime(FPS);
			return absoluteEndTime;
		}
		/// <summary>
		/// Total span of the group: delay 2, path end 10, three loops and interval 1 give 2 + 10*3
		/// + 1*2 = 34, since the interval falls only between loops.
		/// </summary>
		public float GetGroupEndTime(int FPS){
			SetGroupAbsoluteEndTime(FPS);
			float tideEndTime=this.delayTime+this.absoluteEndTime*this.loopCount+this.loopIntervalTime*(this.loopCount-1);
			return tideEndTime;
		}
		/// <summary>
		/// Builds one-based labels, "(1)" followed by the path name and so on, and returns null
		/// rather than an empty array when there are no paths.
		/// </summary>
		public string[] GetFishCurveName(){
			if(fishPaths.Count>0){
				string[] str=new string[fishPaths.Count];
				for(int j=0;j<fishPaths.Count;j++)
					str[j]="("+(j+1)+")"+fishPaths[j].name;
				return str;
			}
			return null;
		}
		/// <summary>
		/// Makes a bare GameObject named FishGroup; it carries no data from any FishGroup2D.
		/// </summary>
		public static GameObject CreateInstance() {
			string name="FishGroup";
			var go = new GameObject(name);
			return go;
		}
	}
	/// <summary>
	/// Mutable 2D point used as a vector: every operator returns a new instance and leaves its
	/// operands unchanged.
	/// </summary>
	[System.Serializable]
	public class FishNode2D{
		public float x=0.0f;
		public float y=0.0f;
		public FishNode2D(float x,float y){
			this.x=x;
			this.y=y;
		}
		public static FishNode2D operator + (FishNode2D c1, FishNode2D c2){
			return new FishNode2D(c1.x + c2.x, c1.y + c2.y);
		}
		public static FishNode2D operator - (FishNode2D c1, FishNode2D c2){
			return new FishNode2D(c1.x - c2.x, c1.y - c2.y);
		}
		/// <summary>
		/// Compares both coordinates with exact float equality, so points that differ only by
		/// rounding are unequal.
		/// </summary>
		public static bool operator == (FishNode2D c1, FishNode2D c2){
			if((object)c1==null)
				return false;
			if((object)c2==null)
				return false;
			return c1.x ==c2.x && c1.y==c2.y;
				
		}
		public static bool operator != (FishNode2D c1, FishNode2D c2){
			if((object)c1==null)
				return false;
			if((object)c2==null)
				return false;
			return c1.x !=c2.x || c1.y !=c2.y;
		}
		public override bool Equals(System.Object p){
			// If parameter is null return false.
			if (p == null)
			{
				return false;
			}
			
			FishNode2D p1 = (FishNode2D)p;

			// Return true if the fields match:
			return (x == p1.x) && (y == p1.y);
		}
		/// <summary>
		/// XOR of the two coordinate hashes, so points that are equal under Equals share a hash
		/// code.
		/// </summary>
		public override int GetHashCode(){
			return x.GetHashCode() ^ y.GetHashCode();
		}
		public static FishNode2D operator * (float d,FishNode2D c1){
			return new FishNode2D(c1.x*d,c1.y*d);
		}
		public static FishNode2D operator * (FishNode2D c1,float d){
			return new FishNode2D(c1.x*d,c1.y*d);
		}
		public static FishNode2D operator / (FishNode2D c1,float d){
			return new FishNode2D(c1.x/d,c1.y/d);
		}
		public static FishNode2D operator - (FishNode2D c1){
			return new FishNode2D(-c1.x,-c1.y);
		}
		/// <summary>
		/// Rotates (x, y) about the origin by angle degrees, counterclockwise for positive angles;
		/// (1, 0) at 90 gives about (0, 1), with tiny float error.
		/// </summary>
		public static FishNode2D Rotation(float x,float y,float angle){
			float px=x;
			float py=y;
			x=(px*Mathf.Cos(angle*Mathf.PI/180)-py*Mathf.Sin(angle*Mathf.PI/180));
			y=(px*Mathf.Sin(angle*Mathf.PI/180)+py*Mathf.Cos(angle*Mathf.PI/180));
			return new FishNode2D(x,y);
		}
		
		/// <summary>
		/// Places a new GameObject at this node's coordinates; the Vector2 converts to a position
		/// with z at 0.
		/// </summary>
		public GameObject CreateInstance() {
			GameObject go = new GameObject();
			go.name = "FishNode";
			go.transform.position=new Vector2(x,y);
			return go;
		}
		public static GameObject CreateInstance(string name,float x,float y) {
			GameObject go = new GameObject();
			go.name = name;
			go.transform.position=new Vector2(x,y);
			return go;
		}
		/// <summary>
		/// Creates a named GameObject at (x, y), then puts it under parant and moves child under
		/// it, skipping either step when that transform is null; Unity keeps world positions when a
		/// parent is set, so the object stays at (x, y).
		/// </summary>
		public static GameObject CreateInstance(Transform parant,Transform child,string name,float x,float y) {
			GameObject go = new GameObject();
			go.name = name;
			go.transform.position=new Vector2(x,y);
			if(parant!=null)
				go.transform.parent = parant;
			if(child!=null)
				child.parent = go.transform;
			return go;
		}

	}
	/// <summary>
	/// Per-path event record; FishData sums the time of every event on a path and adds the total to
	/// each fish's disappear time on that path.
	/// </summary>
	[System.Serializable]
	public class FishNodeEvent{
		public int index=0;
		public string eventName="";
		public float time=0.0f;
		public int rotation=0;
		public int angle=0;
		public float size=1.0f;
		public int jumpIndex =-1;
		public FishNodeEvent(int index,float time,int angle,float size,int rotation,int jumpIndex){
			this.index=index;
			this.time=time;
			this.angle=angle;
			this.size=size;
			this.rotation=rotation;
			this.jumpIndex=jumpIndex;
			this.eventName="";
		}
	}
	/// <summary>
	/// One curve that releases fishCount fish of fishKind, spaced fishIntervalTime apart, and
	/// repeated loopCount times.
	/// </summary>
	[System.Serializable]
	public class FishPath2D{
		
		public string name="";
		/// <summary>
		/// Number of sampled points; together with FPS and curveSpeed it sets how long one fish
		/// takes to cross the path.
		/// </summary>
		public int smooth=100;
		public float delayTime=0.0f;
		public int fishKind=0;
		public int fishCount=1;
		public float fishIntervalTime=0.0f;
		public int loopCount=1;
		public float loopIntervalTime=0.0f;
		/// <summary>
		/// Selects the curve builder in SetPath, from 0 to 5.
		/// </summary>
		public int curveType=0;
		public float curveSpeed=0;
		/// <summary>
		/// Cached by SetPathAbsoluteTime as the delay plus one run of all fish; FishData subtracts
		/// the delay from it to space repeated runs.
		/// </summary>
		public float absoluteTime=0.0f;
		/// <summary>
		/// Cached by SetPathAbsoluteEndTime and read by FishGroup2D when it takes the group end
		/// time.
		/// </summary>
		public float absoluteEndTime=0.0f;
		
		private FishPath2D(){
			
		}
		/// <summary>
		/// Sets five fish one second apart at speed 1, and leaves curveType at 0.
		/// </summary>
		public FishPath2D(string name){
			this.name=name;
			this.smooth=100;
			this.delayTime=0.0f;
			this.fishKind=1;
			this.fishCount=5;
			this.fishIntervalTime=1.0f;
			this.loopCount=1;
			this.loopIntervalTime=0.0f;
			curveSpeed=1.0f;
		}
		/// <summary>
		/// delayTime and loopIntervalTime arrive as ints and are stored as floats; name and
		/// curveType keep their field defaults.
		/// </summary>
		public FishPath2D(int smooth,int delayTime,int fishKind,int fishCount,float fishIntervalTime,int loopCount,int loopIntervalTime){
			this.smooth=smooth;
			this.delayTime=delayTime;
			this.fishKind=fishKind;
			this.fishCount=fishCount;
			this.fishIntervalTime=fishIntervalTime;
			this.loopCount=loopCount;
			this.loopIntervalTime=loopIntervalTime;
			this.curveSpeed=1.0f;
		}

		/// <summary>
		/// Input points for the chosen curve: Bezier reads them in groups of four that share end
		/// points, and the spline types need enough points for four-point windows.
		/// </summary>
		public List<FishNode2D> controlPoint=new List<FishNode2D>();
		/// <summary>
		/// Output of SetPath, replaced on each call rather than appended to.
		/// </summary>
		public List<FishNode2D> path=new List<FishNode2D>();
		public List<FishNodeEvent> effect=new List<FishNodeEvent>();
		/// <summary>
		/// A curveType outside 0 to 5 leaves the previous path untouched.
		/// </summary>
		public void SetPath(){
			switch(curveType){
			case 0:path=GetBSplineNodes(controlPoint,smooth);break;
			case 1:path=GetBezierNodes(controlPoint,smooth);break;
			case 2:path=GetUniformBSplineNodes(controlPoint,smooth);break;
			case 3:path=GetCatmullRomSplineNodes(controlPoint,smooth);break;
			case 4:path=GetLine(controlPoint,smooth);break;
			case 5:path=GetSpline(controlPoint,smooth);break;
			}
		}
		/// <summary>
		/// Example: delay 1, five fish one second apart, smooth 100, FPS 30 and speed 1 give 1 + 4
		/// + 100/30 ≈ 8.33 seconds; a curveSpeed of 0 makes the travel term infinite.
		/// </summary>
		public void SetPathAbsoluteTime(int FPS){
			this.absoluteTime=this.delayTime+(this.fishIntervalTime*(this.fishCount-1)+this.smooth/(FPS*curveSpeed));//单条鱼路径时间+间隔*（单条路径鱼数积-1）+单组时间
		}
		/// <summary>
		/// Repeats the run loopCount times with gaps between runs but adds the delay only once;
		/// with the numbers above, two loops and a gap of 3 give 1 + 7.33*2 + 3 ≈ 18.67.
		/// </summary>
		public void SetPathAbsoluteEndTime(int FPS){
			absoluteEndTime=this.delayTime+(this.fishIntervalTime*(this.fishCount-1)+this.smooth/(FPS*curveSpeed))*this.loopCount+(this.loopCount-1)*this.loopIntervalTime;
		}
		/// <summary>
		/// Computes both cached times in order, so absoluteTime is also fresh when this returns.
		/// </summary>
		public float GetPathAbsoluteEndTime(int FPS){
			SetPathAbsoluteTime(FPS);
			SetPathAbsoluteEndTime(FPS);
			return this.absoluteEndTime;
		}
		/// <summary>
		/// Seconds for one fish to cross the path: smooth points advanced at FPS*curveSpeed points
		/// a second.
		/// </summary>
		public float GetPathTime(int FPS){
			return smooth/(FPS*curveSpeed);
		}
		/// <summary>
		/// Each of these helpers builds a fresh curve object per call, so no curve state carries
		/// over between paths.
		/// </summary>
		public static List<FishNode2D> GetBSplineNodes (List<FishNode2D> nodes,int smooth){
			BSpline mCurveFactory=new BSpline();
			List<FishNode2D> p=mCurveFactory.GetCurve(nodes,smooth);
			return p;
		}
		public static List<FishNode2D> GetUniformBSplineNodes (List<FishNode2D> nodes,int smooth){
			UniformBSpline mCurveFactory=new UniformBSpline();
			List<FishNode2D> p=mCurveFactory.GetCurve(nodes,smooth);
			return p;
		}
		public static List<FishNode2D> GetBezierNodes (List<FishNode2D> nodes,int smooth){
			Bezier mCurveFactory=new Bezier();
			List<FishNode2D> p=mCurveFactory.GetCurve(nodes,smooth);
			return p;
		}
		public static List<FishNode2D> GetCatmullRomSplineNodes (List<FishNode2D> nodes,int smooth){
			CatmullRomSplines mCurveFactory=new CatmullRomSplines();
			List<FishNode2D> p=mCurveFactory.GetCurve(nodes,smooth);
			return p;

		}
		public static List<FishNode2D> GetLine(List<FishNode2D> nodes,int smooth){
			Curve mCurveFactory=new Line();
			List<FishNode2D> p=mCurveFactory.GetCurve(nodes,smooth);
			return p;
		}
		public static List<FishNode2D> GetSpline(List<FishNode2D> nodes,int smooth){
			Spline mCurveFactory=new Spline();
			List<FishNode2D> p=mCurveFactory.GetCurve(nodes,smooth);
			return p;
		}
		public static void PathOptimization(List<FishNode2D> path){
		}
	}
	/// <summary>
	/// Contract for curve builders: GetCurve turns control points into sampled points, and Interp
	/// gives one point for a parameter from 0 to 1 spread over all sections.
	/// </summary>
	public interface Curve{
		List<FishNode2D> GetCurve(List<FishNode2D> nodes,int smooth);
		/// <summary>
		/// bStraightLine asks for a linear step in place of the curve formula; none of the GetCurve
		/// methods here set it.
		/// </summary>
		FishNode2D Interp( List<FishNode2D> pts, float dt, bool bStraightLine = false );
	}
	
	//直线
	public class Line:Curve{
		/// <summary>
		/// Gives each segment smooth/(Count-1) points by integer division and starts each segment
		/// at t &gt; 0, so the first node is left out and every segment ends on its far node; three
		/// nodes with smooth 100 give 50 points per segment, 100 in all, and fewer than two nodes
		/// give an empty list.
		/// </summary>
		public List<FishNode2D> GetCurve(List<FishNode2D> nodes,int smooth){
			List<FishNode2D> curve=new List<FishNode2D>();
			
			for(int j=0;j<nodes.Count;j++){
				if(j+1<nodes.Count){
					for(int i=1;i<=smooth/(nodes.Count-1);i++){
						float t=(float)i/(float)(smooth/(nodes.Count-1));
						FishNode2D A=nodes[j];
						FishNode2D B=nodes[j+1];
						
						FishNode2D newOne;
						newOne=(-A+B)*t+A;
						curve.Add(newOne);
					}
				}
			}
			FishPath2D.PathOptimization(curve);
			return curve;
		}
		
		/// <summary>
		/// Spreads dt over Count-1 equal sections and clamps the section index so that dt = 1 lands
		/// on the last node; with five points, dt 0.6 gives section 2 and u 0.4.
		/// </summary>
		public FishNode2D Interp( List<FishNode2D> pts, float dt, bool bStraightLine = false ){
			int numSections =( pts.Count  ) -1;
			int currPt = Mathf.Min( Mathf.FloorToInt(dt* numSections), numSections - 1 );
			FishNode2D p0 = pts[currPt];
			FishNode2D p1 = pts[currPt+1];
			float u = dt* numSections - currPt;  
			FishNode2D c=(-p0+p1)*u+p0;
			return c;
		}
	}
	//贝塞而曲线
	public class Bezier:Curve{
		/// <summary>
		/// Steps by three through cubic segments that share end points, ignoring leftover nodes;
		/// seven nodes with smooth 100 give two segments of 50 points, with t from 0 to 0.98, so
		/// the last node itself is not sampled.
		/// </summary>
		public List<FishNode2D> GetCurve(List<FishNode2D> nodes,int smooth){
			List<FishNode2D> curve=new List<FishNode2D>();
			
			for(int j=0;j<nodes.Count;j=j+3){
				if(j+3<nodes.Count){
					for(int i=0;i<=smooth/(nodes.Count/3)-1;i++){
						float t=(float)i/(float)(smooth/(nodes.Count/3));
						FishNode2D P0=nodes[j];
						FishNode2D P1=nodes[j+1];
						FishNode2D P2=nodes[j+2];
						FishNode2D P3=nodes[j+3];
						
						FishNode2D newOne;
						newOne=(1-t)*(1-t)*(1-t)*P0+3*(1-t)*(1-t)*t*P1+3*(1-t)*(t*t)*P2+t*t*t*P3;
						curve.Add(newOne);
					}
				}
			}
			FishPath2D.PathOptimization(curve);
			return curve;
		}
		public FishNode2D Interp( List<FishNode2D> pts, float dt, bool bStraightLine = false ){
			// A section is three points past its first, and currPt is the section's first point;
			// integer division currPt/3 recovers the section index for u.
			int numSections =(( pts.Count  ) -1)/3;
			int currPt = Mathf.Min(Mathf.FloorToInt(dt * numSections), numSections - 1) * 3;
			float u = dt * numSections - currPt / 3;  
			FishNode2D p0 = pts[currPt];
			FishNode2D p1 = pts[currPt+1];
			FishNode2D p2 = pts[currPt+2];
			FishNode2D p3 = pts[currPt+3];
			if(!bStraightLine)
			{   
				FishNode2D C=(1-u)*(1-u)*(1-u)*p0+3*(1-u)*(1-u)*u*p1+3*(1-u)*(u*u)*p2+u*u*u*p3;
				return C;
			}
			else
			{
				// Straight variant: starts at p1 and moves by u times the vector from p0 to p2;
				// the spline classes below use the same step.
				FishNode2D C=(-p0+p2)*u+p1;
				return C;
			}
		}
	}
	//B样条曲线
	public class BSpline:Curve{
		/// <summary>
		/// Samples u = i/smooth with i below smooth, so u = 1 is never reached; the nodes are not
		/// padded, so the curve runs from the second node toward the second-to-last.
		/// </summary>
		public List<FishNode2D> GetCurve(List<FishNode2D> nodes,int smooth){
			List<FishNode2D> curve=new List<FishNode2D>();
			for(int i=0;i<smooth;i++){
				float u=(1.0f/smooth)*i;
				FishNode2D temp=Interp(nodes,u);
				curve.Add(temp);
			}
			FishPath2D.PathOptimization(curve);
			return curve;
		}
		public FishNode2D Interp( List<FishNode2D> pts, float dt, bool bStraightLine = false )
		{
			// Needs at least four points; each section uses a four-point window, and the cubic
			// passes through p1 at u = 0 and p2 at u = 1.
			int numSections =( pts.Count  ) -3;
			int currPt = Mathf.Min( Mathf.FloorToInt(dt* numSections), numSections - 1 );
			float u = dt* numSections - currPt;  
			
			FishNode2D p0 = pts[currPt];
			FishNode2D p1 = pts[currPt+1];
			FishNode2D p2 = pts[currPt+2];
			FishNode2D p3 = pts[currPt+3];
			
			if(!bStraightLine)
			{   
				FishNode2D c=0.5f*((-p0+3*p1-3*p2+p3)*(u*u*u)+(2*p0-5*p1+4*p2-p3)*(u*u)+(-p0+p2)*u+2*p1);
				return c;
			}
			else
			{
				FishNode2D c=(-p0+p2)*u+p1;
				return c;
			}
		}
	}
	//分段特殊曲线
	public class Spline:Curve{
		/// <summary>
		/// Duplicates the first and last node so the four-point windows reach the ends, letting the
		/// curve start on the first node and pass every node; it needs at least two nodes, and an
		/// empty list throws at nodes[0].
		/// </summary>
		public List<FishNode2D> GetCurve(List<FishNode2D> nodes,int smooth){
			List<FishNode2D> nodes_temp=new List<FishNode2D>();
			nodes_temp.Add(nodes[0]);
			for(int i=0;i<(nodes.Count);i++){
				nodes_temp.Add(nodes[i]);
			}
			nodes_temp.Add(nodes[nodes.Count-1]);
			
			List<FishNode2D> curve=new List<FishNode2D>();
			for(int i=0;i<smooth;i++){
				float u=(1.0f/smooth)*i;
				FishNode2D temp=Interp(nodes_temp,u);
				curve.Add(temp);
			}
			FishPath2D.PathOptimization(curve);
			return curve;
		}
		public  FishNode2D Interp( List<FishNode2D> pts, float dt, bool bStraightLine = false )
		{
			// Same interpolating cubic as BSpline: it hits p1 at u = 0 and p2 at u = 1.
			int numSections =( pts.Count  ) -3;
			int currPt = Mathf.Min( Mathf.FloorToInt(dt* numSections), numSections - 1 );
			float u = dt* numSections - currPt;  
			
			FishNode2D p0 = pts[currPt];
			FishNode2D p1 = pts[currPt+1];
			FishNode2D p2 = pts[currPt+2];
			FishNode2D p3 = pts[currPt+3];
			
			if(!bStraightLine)
			{   
				FishNode2D c=0.5f*((-p0+3*p1-3*p2+p3)*(u*u*u)+(2*p0-5*p1+4*p2-p3)*(u*u)+(-p0+p2)*u+2*p1);
				return c;
			}
			else
			{
				FishNode2D c=(-p0+p2)*u+p1;
				return c;
			}
		}
	}
	//均匀B样条曲线
	public class UniformBSpline:Curve{
		/// <summary>
		/// Pads the ends like Spline, but the curve it samples only approaches the nodes rather
		/// than passing through them.
		/// </summary>
		public List<FishNode2D> GetCurve(List<FishNode2D> nodes,int smooth){
			List<FishNode2D> nodes_temp=new List<FishNode2D>();
			nodes_temp.Add(nodes[0]);
			for(int i=0;i<(nodes.Count);i++){
				nodes_temp.Add(nodes[i]);
			}
			nodes_temp.Add(nodes[nodes.Count-1]);
			
			List<FishNode2D> curve=new List<FishNode2D>();
			for(int i=0;i<smooth;i++){
				float u=(1.0f/smooth)*i;
				FishNode2D temp=Interp(nodes_temp,u);
				curve.Add(temp);
			}
			FishPath2D.PathOptimization(curve);
			return curve;
		}
		public FishNode2D Interp( List<FishNode2D> pts, float dt, bool bStraightLine = false )
		{

			int numSections =( pts.Count  ) -3;
			int currPt = Mathf.Min( Mathf.FloorToInt(dt* numSections), numSections - 1 );
			float u = dt* numSections - currPt;  
			
			FishNode2D p0 = pts[currPt];
			FishNode2D p1 = pts[currPt+1];
			FishNode2D p2 = pts[currPt+2];
			FishNode2D p3 = pts[currPt+3];
			
			if(!bStraightLine)
			{   
				// Uniform cubic B-spline basis scaled by 1/6: at u = 0 the point is (p0 + 4*p1 +
				// p2)/6, so with the padded start it begins at (5*first + second)/6, not on the
				// first node.
				FishNode2D c=0.16666667f*((-p0+3*p1-3*p2+p3)*(u*u*u)+(3*p0-6*p1+3*p2)*(u*u)+(-3*p0+3*p2)*u+p0+4*p1+p2);
				return c;
			}
			else
			{
				FishNode2D c=(-p0+p2)*u+p1;
				return c;
			}
		}
		
	}
	//Catmull-Rom样条曲线
	public class CatmullRomSplines:Curve{
		public CatmullRomSplines(){
			this.tau=0.75f;
		}
		public CatmullRomSplines(float t){
			this.tau=t;
		}
		/// <summary>
		/// Scales the tangents: at p1 the tangent is tau*(p2 - p0), so 0.5 reproduces
		/// BSpline.Interp and larger values give steeper tangents at each node.
		/// </summary>
		public float tau{
			get;
			set;
		}
		
		/// <summary>
		/// Pads the ends like Spline, so the sampled curve passes through each node at a section
		/// boundary.
		/// </summary>
		public List<FishNode2D> GetCurve(List<FishNode2D> nodes,int smooth){
			List<FishNode2D> nodes_temp=new List<FishNode2D>();
			nodes_temp.Add(nodes[0]);
			for(int i=0;i<(nodes.Count);i++){
				nodes_temp.Add(nodes[i]);
			}
			nodes_temp.Add(nodes[nodes.Count-1]);
			
			List<FishNode2D> curve=new List<FishNode2D>();
			for(int i=0;i<smooth;i++){
				float u=(1.0f/smooth)*i;
				FishNode2D temp=Interp(nodes_temp,u);
				curve.Add(temp);
			}
			FishPath2D.PathOptimization(curve);
			return curve;
		}
		
		public FishNode2D Interp( List<FishNode2D> pts, float dt, bool bStraightLine = false ){
			int numSections =( pts.Count  ) -3;
			int currPt = Mathf.Min( Mathf.FloorToInt(dt* numSections), numSections - 1 );
			float u = dt* numSections - currPt;  
			
			FishNode2D p0 = pts[currPt];
			FishNode2D p1 = pts[currPt+1];
			FishNode2D p2 = pts[currPt+2];
			FishNode2D p3 = pts[currPt+3];
			
			if(!bStraightLine){   
				// For any tau this cubic equals p1 at u = 0 and p2 at u = 1; the leading 1.0f
				// factor does not change the result.
				FishNode2D c=1.0f*((-tau*p0+(2-tau)*p1+(tau-2)*p2+tau*p3)*(u*u*u)+(2*tau*p0+(tau-3)*p1+(3-2*tau)*p2-tau*p3)*(u*u)+(-tau*p0+tau*p2)*u+p1);
				return c;
			}
			else
			{
				FishNode2D c=(-p0+p2)*u+p1;
				return c;
			}
		}
		
	}
}
