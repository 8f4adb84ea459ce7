using System.Windows.Forms;
using Extensibility;
using EnvDTE;

namespace VisualTeefy
{
  /// <summary>
  /// Holds selection corners as line and display column; -1 means no text selection was captured.
  /// </summary>
  public class Selection
  {

    private int mnTopLine;
    private int mnTopColumn;
    private int mnBottomLine;
    private int mnBottomColumn;

    public static Selection Current()
    {
      Selection oSel = new Selection();
      oSel.Save();
      return oSel;
    }

    public Selection()
    {
      mnTopLine = -1;
      mnTopColumn = -1;
      mnBottomLine = -1;
      mnBottomColumn = -1;
    }

    public Selection( int nTopLine, int nTopColumn, int nBottomLine, int nBottomColumn )
    {
      mnTopLine = nTopLine;
      mnTopColumn = nTopColumn;
      mnBottomLine = nBottomLine;
      mnBottomColumn = nBottomColumn;
    }

    public int TopLine
    {
      get { return mnTopLine; }
    }

    public void Save()
    {
      mnTopLine = -1;
      mnTopColumn = -1;
      mnBottomLine = -1;
      mnBottomColumn = -1;
      Window oActiveWnd = VisualTeefyApp.DTEApplication.ActiveWindow;
      if (oActiveWnd == null)
        return;
      TextSelection sel = oActiveWnd.Selection as TextSelection;
      if (sel == null)
        return;

      mnTopLine = sel.TopPoint.Line;
      mnTopColumn = sel.TopPoint.DisplayColumn;
      mnBottomLine = sel.BottomPoint.Line;
      mnBottomColumn = sel.BottomPoint.DisplayColumn;
    }

    public void Restore()
    {
      Window oActiveWnd = VisualTeefyApp.DTEApplication.ActiveWindow;
      if (oActiveWnd == null)
        return;
      if ( mnTopLine < 0 )
        return;
      TextSelection sel = oActiveWnd.Selection as TextSelection;
      if ( sel == null )
        return;
      // Moving to the top first and then extending to the bottom rebuilds the selection in that
      // order.
      sel.MoveTo( mnTopLine, mnTopColumn );
      if ( mnBottomLine >= 0 )
        sel.MoveTo( mnBottomLine, mnBottomColumn, true );
    }

    public bool Compare( Selection srcSel )
    {
      return ( mnTopLine == srcSel.mnTopLine
            && mnTopColumn == srcSel.mnTopColumn
            && mnBottomLine == srcSel.mnBottomLine
            && mnBottomColumn == srcSel.mnBottomColumn );
    }

    public Selection Clone()
    {
      return new Selection(mnTopLine, mnTopColumn, mnBottomLine, mnBottomColumn );
    }
  }
}
