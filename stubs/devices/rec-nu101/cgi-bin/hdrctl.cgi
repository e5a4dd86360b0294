hdrctl
