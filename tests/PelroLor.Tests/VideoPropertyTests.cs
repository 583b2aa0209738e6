/*
 * Checks how VideoProperty derives resolution from the source size, field of view and dpi, and
 * checks its camera-control flags, rotate-flip number and depth.
 */
using System.Windows;
using PelroLor;
using Xunit;

namespace PelroLor.Tests
{
    public class VideoPropertyTests
    {
        [Fact]
        public void Resolution_follows_the_source_until_a_field_of_view_then_the_dpi()
        {
            var property = new VideoProperty();
            property.SetVideoSize(2000, 1500);
            Assert.Equal(new Size(2000, 1500), property.GetResolution());
            // This is height over width: 1500 / 2000.
            Assert.Equal(0.75, property.GetVideoSrcRatioHW());

            // a 25.4 x 19.05 cm view seen by 2000 pixels is 200 dpi; at 100 dpi the picture is half as large
            property.SetFOV(25.4, 19.05);
            Assert.Equal(200, property.srcDpi);
            property.dpi = 100;
            // The expected size is the source scaled by dpi / srcDpi: 2000 x 100 / 200 = 1000 and
            // 1500 x 100 / 200 = 750.
            Size size = property.GetResolution();
            Assert.Equal(1000, size.Width, 6);
            Assert.Equal(750, size.Height, 6);
        }

        [Fact]
        public void Camera_control_flags_switch_on_and_off_without_touching_the_others()
        {
            var property = new VideoProperty();
            // Each call is given the mode returned by the call before it, so the changes build up
            // in mode.
            var mode = property.SetAdCamCtrlMode(property.adMode, VideoProperty.AdCamCtrlMode.dynamicStretch, true);
            mode = property.SetAdCamCtrlMode(mode, VideoProperty.AdCamCtrlMode.agc, true);
            mode = property.SetAdCamCtrlMode(mode, VideoProperty.AdCamCtrlMode.dynamicStretch, false);

            // dynamicStretch was turned on and then off again, agc stays on, and videoTrigger was
            // never set.
            Assert.False(property.GetAdCamCtrlModeEnable(mode, VideoProperty.AdCamCtrlMode.dynamicStretch));
            Assert.True(property.GetAdCamCtrlModeEnable(mode, VideoProperty.AdCamCtrlMode.agc));
            Assert.False(property.GetAdCamCtrlModeEnable(mode, VideoProperty.AdCamCtrlMode.videoTrigger));
        }

        [Fact]
        public void Rotate_flip_number_turns_a_vertical_mirror_into_a_horizontal_one_after_180_degrees()
        {
            // numbered as System.Drawing.RotateFlipType: 0-3 turn by 90°, 4-7 the same with a horizontal flip
            var property = new VideoProperty { rotateAngle = 90 };
            Assert.Equal(1, property.nRotateIndex);
            property.mirror = VideoProperty.FlipMode.Horizontal;
            Assert.Equal(5, property.nRotateIndex);
            // A vertical flip is a horizontal flip after a 180° turn, so 90° plus vertical gives
            // 270° plus horizontal, which is 7. Flipping both ways is a plain 180° turn, so 90°
            // becomes 270°, which is 3.
            property.mirror = VideoProperty.FlipMode.Vertical;
            Assert.Equal(7, property.nRotateIndex);
            property.mirror = VideoProperty.FlipMode.Both;
            Assert.Equal(3, property.nRotateIndex);
        }

        [Fact]
        public void Depth_follows_the_colour_mode()
        {
            var property = new VideoProperty();
            // Colour mode 0, the default, gives depth 24; mode 1 gives 8 and mode 2 gives 1.
            Assert.Equal(24, property.Depth);
            property.colorMode = 1;
            Assert.Equal(8, property.Depth);
            property.colorMode = 2;
            Assert.Equal(1, property.Depth);
        }
    }
}
