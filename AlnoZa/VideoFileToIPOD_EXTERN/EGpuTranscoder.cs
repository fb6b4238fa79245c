namespace AlnoZa.VideoFileToIPOD_EXTERN
{
	/// <summary>The GPU transcoder the converter found (stored as an int); 0, the default, is none.</summary>
	public enum EGpuTranscoder
	{
		kGpu_None,
		kGpu_ATI,
		kGpu_CUDA
	}
}
