/*
 * Holds per-sample section values and their X and Y coordinates in three parallel arrays, plus a
 * packed layout struct that computes raw image buffer sizes. SetData writes one index across all
 * three arrays. The MinSection and MaxSection getters scan the section array lazily and cache the
 * result until the next SetData. GetAverage combines several SectionData objects element by
 * element, and Clone and Reverse keep the three arrays aligned.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Security;

namespace MiraTo.D3Viewer.Core
{
	#region ImageBitInfo structure

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ImageBitInfo
	{
		public	int		iRGBPlane;
		public	int		iBitCount;
		public	int		iBytes;
		public	int		iDIBType;

		#region ImageBitInfo methods

		/// <summary>
		/// Multiplies the pixel count by bytes per sample and by plane count; for example, 10x4
		/// pixels with iBytes 1 and iRGBPlane 3 gives 120 bytes.
		/// </summary>
		public	int		GetImageSize(Size size)
		{
			return (size.Width * size.Height * this.iBytes * this.iRGBPlane);
		}

		#endregion
	}

	#endregion

	#region SectionData class

	public class	SectionData : ICloneable
	{
#region SectionData fields

		private int[]		m_iSections;
		private int[]		m_iXAxis;
		private int[]		m_iYAxis;
		private bool		m_bIsXTarget;
		private int			m_iMin;
		private int			m_iMax;

#endregion

#region SectionData static methods

		/// <summary>
		/// The output length comes from the first entry, and an empty input array throws on that
		/// access. Each sum is divided with integer division by the number of entries, including
		/// entries whose sections are null, so values 5 and 6 average to 5.
		/// </summary>
		public static int[] GetAverage(SectionData[] sectionDatas)
		{
			int[]	avgSections = new int[sectionDatas[0].m_iSections == null ? 0 : sectionDatas[0].m_iSections.Length];

			for (int iSectionsIndex = 0; iSectionsIndex  < sectionDatas.Length; iSectionsIndex++)
			{
				SectionData	sectionData = sectionDatas[iSectionsIndex];

				for (int iIndex = 0; iIndex  < (sectionData.m_iSections == null ? 0 : sectionData.m_iSections.Length); iIndex++)
				{
					avgSections[iIndex] += sectionData.m_iSections[iIndex];
				}
			}

			for (int iIndex = 0; iIndex  < avgSections.Length; iIndex++)
			{
				avgSections[iIndex] /= sectionDatas.Length;
			}

			return (avgSections);
		}
#endregion

		#region SectionData constructors and destructors

		public			SectionData(int iDataCount, bool bXTarget)
		{
			this.m_iSections = new int[iDataCount];
			this.m_iXAxis = new int[iDataCount];
			this.m_iYAxis = new int[iDataCount];
			this.m_bIsXTarget = bXTarget;
			// These sentinels mean "not computed yet" to the lazy min and max getters.
			this.m_iMax = int.MinValue;
			this.m_iMin = int.MaxValue;
		}

		#endregion

		#region SectionData properties

		public		int			Count
		{
			get
			{
				return (this.m_iSections == null ? 0 : this.m_iSections.Length);
			}
		}

		public		int[]		Sections
		{
			get
			{
				return (this.m_iSections);
			}
		}

		public		int[]		XAxis
		{
			get
			{
				return (this.m_iXAxis);
			}
		}

		public		int[]		YAxis
		{
			get
			{
				return (this.m_iYAxis);
			}
		}

		public	bool			XTarget
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return (this.m_bIsXTarget);
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.m_bIsXTarget = value;
			}
		}

		public		int			MinSection
		{
			get
			{
				// For an empty section array the loop never runs, so the sentinel int.MaxValue is
				// returned unchanged.
				if (this.m_iMin == int.MaxValue)
				{
					for (int iIndex = 0; iIndex < this.m_iSections.Length; iIndex++)
					{
						int	iSection = this.m_iSections[iIndex];

						if (this.m_iMin > iSection)
						{
							this.m_iMin = iSection;
						}
					}
				}

				return (this.m_iMin);
			}
		}

		public		int			MaxSection
		{
			get
			{
				if (this.m_iMax == int.MinValue)
				{
					for (int iIndex = 0; iIndex < this.m_iSections.Length; iIndex++)
					{
						int	iSection = this.m_iSections[iIndex];

						if (this.m_iMax < iSection)
						{
							this.m_iMax = iSection;
						}
					}
				}

				return (this.m_iMax);
			}
		}

		#endregion

		#region SectionData ICloneable methods

		public	virtual	object	Clone()
		{
			// The new instance starts with reset sentinels, so its min and max are recomputed on
			// demand rather than copied.
			SectionData	sectionData = new SectionData(this.m_iSections.Length, this.m_bIsXTarget);

			Array.Copy(this.m_iSections, sectionData.m_iSections, sectionData.m_iSections.Length);
			Array.Copy(this.m_iXAxis, sectionData.m_iXAxis, sectionData.m_iXAxis.Length);
			Array.Copy(this.m_iYAxis, sectionData.m_iYAxis, sectionData.m_iYAxis.Length);

			return (sectionData);
		}

		#endregion

		#region SectionData methods

		public	void	SetData(int iIndex, int iSection, int iX, int iY)
		{
			this.m_iSections[iIndex] = iSection;
			this.m_iXAxis[iIndex] = iX;
			this.m_iYAxis[iIndex] = iY;
			// Any write can change the extremes, so both cached values are invalidated.
			this.m_iMax = int.MinValue;
			this.m_iMin = int.MaxValue;
		}

		internal	void	Reverse()
		{
			// All three arrays are reversed together so each index still pairs a section with its
			// coordinates; cached min and max stay valid because the set of values is unchanged.
			Array.Reverse(this.m_iSections);
			Array.Reverse(this.m_iXAxis);
			Array.Reverse(this.m_iYAxis);
		}

		#endregion
	}

	#endregion

}
