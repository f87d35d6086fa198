/*
 * Short summaries of image captures, plus a wrapper that returns several of them in one list.
 */
using System;
using System.Collections.Generic;

namespace MeasurementService.Dto
{
    public class ImageCaptureInfoDto
    {
        public string Id { get; set; }
        /// <summary>
        /// Not nullable, unlike ImageCaptureDto.CaptureTime, so a missing time reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CaptureTime { get; set; }
        public string Tag { get; set; }
        public string NotesAsText { get; set; }
    }

    public class ImageCaptureInfoListDto
    {
        public IList<ImageCaptureInfoDto> ImageCaptures { get; set; }
    }
}
