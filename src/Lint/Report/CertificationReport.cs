/*
 * Serializes per-criteria validation results as a certification report, with one
 * ValidationCriteria element per criteria, ordered by a natural sort of their dotted names. The
 * constructor taking a context copies the CriteriaResults values into a fixed array in sorted key
 * order, and WriteXml writes them in array order; reading is not supported. CriteriaComparer
 * compares the keys segment by segment between dots, and CompareNum compares one segment, treating
 * each run of digits as a number.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections;

namespace Elratix.Aps.Tools.Lint.Report
{
	/// <summary>
	/// APS Certification report
	/// </summary>
	[XmlRoot("certification-report")]
	[Serializable]
	public class CertificationReport : IXmlSerializable
	{
		private readonly Array _criteriaResults;

		/// <summary>
		/// An empty array, so a report built this way writes no criteria.
		/// </summary>
		public CertificationReport() : base()
		{ 
			_criteriaResults = Array.CreateInstance(typeof(ValidationCriteria), 0);
		}
		
		public CertificationReport(ValidationContext context)
		{
			// The keys are sorted, not the values. CriteriaComparer casts each key to string, so
			// every key in CriteriaResults must be a string.
			ArrayList list = new ArrayList(context.CriteriaResults.Keys);
			list.Sort(new CriteriaComparer());
			_criteriaResults = Array.CreateInstance(typeof(ValidationCriteria), list.Count);
			for (int index = 0; index < list.Count; index++) {
				_criteriaResults.SetValue(context.CriteriaResults[list[index]], index);
			}
		}
		
		
		#region IXmlSerializable members
		
		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}
		
		public void ReadXml(XmlReader reader)
		{
			throw new NotSupportedException();
		}
		
		public void WriteXml(XmlWriter writer)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(ValidationCriteria));
			foreach (ValidationCriteria criteria in _criteriaResults) {
				serializer.Serialize(writer, criteria); 
			}
		}
		#endregion
		
		private class CriteriaComparer : IComparer
		{
			#region Implementation of IComparer
			/// <summary>
			/// Null and empty names sort first and equal each other. Otherwise dots at both ends
			/// are trimmed and segments are compared left to right; when all shared segments are
			/// equal, the name with fewer segments sorts first, so 1.2 comes before 1.2.1.
			/// </summary>
			public int Compare(object x, object y)
			{
				string x1 = (string)x;
				string y1 = (string)y;
				
				if(string.IsNullOrEmpty(x1) && string.IsNullOrEmpty(y1)) { return 0; }
				if(string.IsNullOrEmpty(x1)) { return -1; }
				if(string.IsNullOrEmpty(y1)) { return 1; }
				
				char[] splitter = new char[] { '.' };
				x1 = x1.Trim(splitter);
                y1 = y1.Trim(splitter);
            
                int x1Index = 0;
                int y1Index = 0;
                while(true) {
                    int x1Next = x1.IndexOf(splitter[0],x1Index);
                    int y1Next = y1.IndexOf(splitter[0],y1Index);
                        
                    // A segment ends at the next dot, or at the string length for the last
                    // segment.
                    int compare = CompareNum(
                        x1,x1Index,x1Next==-1?x1.Length:x1Next,
                        y1,y1Index,y1Next==-1?y1.Length:y1Next);
                    if(compare != 0)
                        return compare;
                    if(x1Next == -1 && y1Next == -1) {
                        return 0;
                    } else if(x1Next == -1) {
                        return -1;
                    } else if(y1Next == -1) {
                        return 1;
                    }
                    x1Index = x1Next+1;
                    y1Index = y1Next+1;
                }
			}
			
            /// <summary>
            /// Compares s1[i1..e1) with s2[i2..e2). Non-digit characters compare by char code,
            /// digit runs compare by numeric value, and a digit sorts before a non-digit at the
            /// same place. If one segment runs out while the other still has characters, the
            /// shorter one sorts first.
            /// </summary>
            private static int CompareNum(string s1, int i1, int e1,
                string s2, int i2, int e2) {
                while(true) {
                    bool isDigit1 = char.IsDigit(s1,i1);
                    bool isDigit2 = char.IsDigit(s2,i2);
                    if(!isDigit1 && !isDigit2) {
                        int compare = s1[i1].CompareTo(s2[i2]);
                        if(compare != 0)
                            return compare;
                        ++i1;
                        ++i2;
                    } else if(isDigit1 && isDigit2) {

                        int ix1 = i1;
                        int ix2 = i2;

                        // Leading zeros are skipped so they do not count toward the run length.
                        // For 01 against 1, ix1 moves to the 1, both runs have length 1, and the
                        // two are equal; a run of only zeros gets length 0.
                        if(s1[ix1].CompareTo('0') == 0) {
                            while(++ix1 < e1)
                                if(!char.IsDigit(s1,ix1) || s1[ix1].CompareTo('0') != 0)
                                    break;
                        }
                        if(s2[ix2].CompareTo('0') == 0) {
                            while(++ix2 < e2)
                                if(!char.IsDigit(s2,ix2) || s2[ix2].CompareTo('0') != 0)
                                    break;
                        }
                                                                             
                        int end1 = ix1;
                        int end2 = ix2;
                        while(end1 < e1) {
                            if(++end1 >= e1 || !char.IsDigit(s1,end1))
                                break;
                        }
                        while(end2 < e2) {
                            if(++end2 >= e2 || !char.IsDigit(s2,end2))
                                break;
                        }

                        // The longer digit run is the larger number. Comparing 1.10 with 1.9, the
                        // second segments have lengths 2 and 1, so 1.9 sorts first.
                        int len1 = end1 - ix1;
                        int len2 = end2 - ix2;
                        if(len1 < len2)
                            return -1;
                        if(len1 > len2)
                            return 1;
                        
                        // With equal lengths, the first differing digit decides, and the result is
                        // normalized to -1 or 1.
                        for(; ix1<end1;++ix1,++ix2) {
                            int compare = s1[ix1].CompareTo(s2[ix2]);
                            if(compare != 0) {
                                if(compare > 0)
                                    return 1;
                                    
                                return -1;
                            }
                           
                        }
                        // Resumes after both digit runs; the end checks below then decide whether
                        // the segments are finished.
                        i1 = end1;
                        i2 = end2;    
                    } else if(isDigit1) {
                        return -1;
                    } else {
                        return 1;
                    }

                    if(i1 >= e1 && i2 >= e2) {
                        return 0;
                    } else if(i1 >= e1) {
                        return -1;
                    } else if(i2 >= e2) {
                        return 1;
                    }                        
                }
            }
			#endregion
		}
	}
}
