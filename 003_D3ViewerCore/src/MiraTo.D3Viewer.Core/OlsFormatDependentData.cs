/*
 * @file OlsFormatDependentData.cs
 * @brief D3Viewer 3D image data load&save
 * @date 2004/10/07 1.0.0 created
 * @version 1.0.0
 */
namespace MiraTo.D3Viewer.Core
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Olympus Lsm のヘッダ情報
    /// </summary>
    /// <implements>IFormatDependentData</implements>
    public class OlsFormatDependentData : IFormatDependentData
    {
        /// <summary>
        /// Holds the Magnification value from the image description; it is 0 unless set.
        /// </summary>
        private int m_lMagnification;
        private double m_dZoomSize;
        /// <summary>
        /// The loader sets this to whether ZoomSize differs from 1.0.
        /// </summary>
        private bool m_bDigitalZoom;
        private static string ACQ_COLOR
        {
            get { return "-C"; }
        }
        private static string ACQ_MULTI_LEVEL_GAIN
        {
            get { return "*"; }
        }
        /// <summary>
        /// Strings are null unless set. The loader assigns ScanMode and Confcal, and either may be
        /// null when the key is absent.
        /// </summary>
        private string m_scanMode;
        private bool m_bColor;

        private static string CONFCAL_IN
        {
            get { return "IN"; }
        }
        private static string CONFCAL_OUT
        {
            get { return "OUT"; }
        }
        private static string INFO_CONFCAL_IN_H
        {
            get { return "CF-H"; }
        }
        private static string INFO_CONFCAL_OUT_H
        {
            get { return "NCF-H"; }
        }
        private static string INFO_CONFCAL_IN_I
        {
            get { return "CF-I"; }
        }
        private static string INFO_CONFCAL_OUT_I
        {
            get { return "NCF-I"; }
        }

        private bool m_bChangedBright;
        private string m_strConfcal;

        /// <summary>
        /// Set from whether the Real Lower Pos key exists, not from its value.
        /// </summary>
        private bool m_bHeightExists;
        private string m_strAmp;

        /// <summary>
        /// 倍率
        /// </summary>
        public int Magnification
        {
            get { return m_lMagnification; }
            set { m_lMagnification = value; }
        }

        /// <summary>
        /// デジタルズーム
        /// </summary>
        public double ZoomSize
        {
            get { return m_dZoomSize; }
            set { m_dZoomSize = value; }
        }

        /// <summary>
        /// デジタルズームか
        /// </summary>
        public bool DigitalZoom
        {
            // MarshalAs U1 makes the bool cross interop boundaries as a single byte; every bool
            // property here carries the same attribute.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_bDigitalZoom; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_bDigitalZoom = value; }
        }

        /// <summary>
        /// スキャンモード
        /// </summary>
        public string ScanMode
        {
            get { return m_scanMode; }
            set { m_scanMode = value; }
        }

        /// <summary>
        /// カラーか
        /// </summary>
        public bool Color
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_bColor; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_bColor = value; }
        }

        /// <summary>
        /// 低感度で取得されたか
        /// </summary>
        public bool ChangedBright
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_bChangedBright; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_bChangedBright = value; }
        }

        /// <summary>
        /// 共焦点フィルタ状態 IN/OUT
        /// </summary>
        public string Confcal
        {
            get { return m_strConfcal; }
            set { m_strConfcal = value; }
        }

        /// <summary>
        /// 高さ情報が存在するか
        /// </summary>
        public bool HeightExists
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_bHeightExists; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_bHeightExists = value; }
        }

        /// <summary>
        /// アンプ
        /// </summary>
        public string Amp
        {
            get { return m_strAmp; }
            set { m_strAmp = value; }
        }

        #region IFormatDependentData メンバ

        /// <summary>
        /// オブジェクトを複製
        /// </summary>
        /// <returns>object</returns>
        public virtual object Clone()
        {
            // Clone copies each instance field one by one; numbers and flags are copied by value.
            OlsFormatDependentData o = new OlsFormatDependentData();

            o.m_lMagnification = m_lMagnification;
            o.m_dZoomSize = m_dZoomSize;
            o.m_bDigitalZoom = m_bDigitalZoom;

            // string.Clone returns the same reference, so the copy shares the immutable strings.
            // The null check only avoids calling Clone on null and leaves the field null in the
            // copy.
            if (null != m_scanMode)
            {
                o.m_scanMode = (string)m_scanMode.Clone();
            }
            o.m_bColor = m_bColor;
            o.m_bChangedBright = m_bChangedBright;

            if (null != m_strConfcal)
            {
                o.m_strConfcal = (string)m_strConfcal.Clone();
            }
            o.m_bHeightExists = m_bHeightExists;

            if (null != m_strAmp)
            {
                o.m_strAmp = (string)m_strAmp.Clone();
            }

            return o;
        }

        /// <summary>
        /// リソースを解放する
        /// </summary>
        public virtual void Dispose()
        {
        }

        #endregion

        /// <summary>
        /// ファイナライズを抑止する
        /// </summary>
        /// <summary>
        /// 撮影条件を表示用の文字列にする
        /// </summary>
        public override string ToString()
        {
            // Produces text such as "x50 Zoom 1 XY IN", with ZoomSize formatted in the current
            // culture. TrimEnd removes the trailing spaces left when scan mode and confcal are
            // null, giving "x50 Zoom 1".
            return string.Format("x{0} Zoom {1} {2} {3}", m_lMagnification, m_dZoomSize, m_scanMode, m_strConfcal).TrimEnd();
        }

                public void SuppressFinalization()
        {
            // Asks the GC not to run a finalizer for this instance.
            GC.SuppressFinalize(this);
        }

    }
}
