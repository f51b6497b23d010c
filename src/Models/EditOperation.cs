/*
 * Holds a pending cut or copy: its kind, the chosen nodes, and the source and target nodes found
 * in conflict, with an index into them.
 */
using System;
using System.Windows;
using System.Collections.Generic;

namespace FileBrowser.Models
{
   public class EditOperation
   {
      public enum EditType { None = 0, Cut, Copy };
      public EditType Type{ get; set; }
      public List<FileNodeInfo> Files { get; set; }
      public FileNodeInfo[] ConflictingSourceFiles { get; set; }
      public FileNodeInfo[] ConflictingTargetFiles { get; set; }
      public int ConflictingFileIndex { get; set; }

      public EditOperation()
      {
         Files = new List<FileNodeInfo>();
         // Files is created before Reset runs because Reset clears it.
         Reset();
      }

      /// <summary>
      /// Reset leaves the two conflict arrays as they are and zeroes only the index.
      /// </summary>
      public void Reset()
      {
         Type = EditType.None;
         Files.Clear();
         ConflictingFileIndex = 0;
      }

      /// <summary>
      /// Both a kind other than None and at least one node are needed, so a Cut with an empty list
      /// is inactive.
      /// </summary>
      public bool IsActive()
      {
         return Type != EditType.None && Files.Count > 0;
      }
   }
}
