/*
 * Sizes the planner's order column and right panel from the window width. With no right panel
 * open, the order column fills the width minus 16, with a minimum of 420.
 */
namespace PrineZo;

public readonly record struct WorshipColumnSplit(int OrderWidth,int RightLeft,int RightWidth,bool RightOpen);

public static class WorshipPlannerColumns
{
 public static WorshipColumnSplit Split(int width,bool decksOpen,bool songSelectOpen,bool mediaOpen)
 {
  bool anyRight=decksOpen||songSelectOpen||mediaOpen;
  if(!anyRight)return new WorshipColumnSplit(Math.Max(420,width-16),width,0,false);
  int original=Math.Max(480,(int)(width*0.5));
  int preferred=Math.Max(420,width-original-24);
  if(preferred+original+24>width)original=Math.Max(280,width-preferred-24);
  // Width 1200: half is 600, order 576, right panel starts at 592 and is 600 wide.
  int media=Math.Max(200,width-preferred-24);
  return new WorshipColumnSplit(preferred,16+preferred,media,true);
 }
}
